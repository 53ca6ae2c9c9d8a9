/*
 * Drives a WWW transfer inside Request's coroutine: the subclass builds the WWW, DoHandle yields
 * until it completes, logs the reply or the error, and passes the text to the subclass parser to
 * set result.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Represents any request that makes use of a WWW-object
/// </summary>
public abstract class WWWRequest< T > : Request< T > {

    public string response {
        get;
        private set;
    }
    
    private WWW request;
    
    /// <summary>
    /// Sealed, so subclasses supply only CreateRequest and ParseResponse.
    /// </summary>
    protected sealed override IEnumerator DoHandle() {
        // Reset before each run, so on a transfer error the parser receives an empty string.
        response = string.Empty;
        request = CreateRequest();

        yield return request;

        if( string.IsNullOrEmpty( request.error ) ) {
            response = request.text;
            Log( response );

        } else {
            Log( request.error );
        }

        result = ParseResponse( response );
    }
    
    void Log(string text) {
        Debug.Log( string.Format( "[WWW] {0}:\n{1}", request.url, text ) );
    }
    
    protected abstract WWW CreateRequest();
    protected abstract T ParseResponse(string message);
}
