/*
 * Runs an asynchronous request as a Unity coroutine. Start launches a wrapper that yields on the
 * subclass's DoHandle coroutine and sets finished only after it completes, so callers can poll
 * finished or yield the returned Coroutine. Subclasses set result.
 */
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Represents a request without any knowledge on how to handle them
/// </summary>
public abstract class Request<T> {

    public T result {
        get;
        protected set;
    }

    public bool finished {
        get;
        private set;
    }

    public Coroutine Start() {
        return Coroutines.Run( StartImpl() );
    }

    private IEnumerator StartImpl()
    {
        yield return Coroutines.Run( DoHandle() );
        finished = true;
    }
    
    protected abstract IEnumerator DoHandle();

    private int _seed = -1;
    protected int seed {
        get {
            if (_seed < 0) {
                // Drawn once on first read and kept afterwards; a Random.value of 0.25 gives
                // 250000, so the seed lies between 0 and 1,000,000.
                _seed = Mathf.RoundToInt( Random.value * 1 * 1000 * 1000 );
            }
            return _seed;
        }
    }

    /// <summary>
    /// Concatenates each field's ToString in argument order and hashes the joined text, so the
    /// order of fields changes the signature; a null field throws.
    /// </summary>
    protected static string GetSignature( params object[] fields ) {
        StringBuilder sb = new StringBuilder();

        foreach (var field in fields) {
            sb.Append( field.ToString() );
        }

        return Support.GetHash( sb.ToString() );
    }
}
