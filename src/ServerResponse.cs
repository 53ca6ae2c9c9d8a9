/// <summary>
/// Possible server replies: success, no session, error, unknown or pending.
/// </summary>
public enum ServerResponse
{
	SUCCESS,
	NO_SESSION,
	ERROR,
	UNKNOWN,
	PENDING
}
