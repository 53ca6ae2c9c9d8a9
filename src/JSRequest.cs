/*
 * Base for requests that the web page answers. Each run makes a named GameObject with a
 * JSReceiver, evaluates the script from CreateRequest and waits frame by frame for the callback.
 * It then parses the reply into result and, by default, destroys the object. Cancel ends the wait
 * early, so ParseResponse then gets an empty string.
 */
using UnityEngine;
using System.Collections;

public abstract class JSRequest<T> : Request<T>
{
    /// <summary>
    /// Statics of a generic class exist once per type argument, so this counter and the grouping
    /// object are shared only by requests with the same T.
    /// </summary>
    private static int lastId = 0;
    private int _id = -1;
    private int id
    {
        get
        {
            if (_id < 0)
            {
                _id = lastId++;
            }

            return _id;
        }
    }

    private static GameObject _groupingObject = null;
    public static GameObject groupingObject
    {
        get
        {
            if (_groupingObject == null)
            {
                _groupingObject = new GameObject("JavaScript Requests");
                GameObject.DontDestroyOnLoad(_groupingObject);
            }

            return _groupingObject;
        }
    }

    protected GameObject gameObject;
    private JSReceiver receiver;

    private bool waiting;
    public bool autoDestroy = true;
    public string response { get; private set; }
    public bool cancelled { get; private set; }

    protected JSRequest()
    {
    }

    abstract protected string CreateRequest();
    abstract protected T ParseResponse(string message);

    sealed override protected IEnumerator DoHandle()
    {
        waiting = true;
        cancelled = false;

        // The page finds this object by name through SendMessage, which is why the name is put
        // into the script.
        gameObject = new GameObject("JSRequest_" + Support.GetHash(id.ToString()));

        gameObject.transform.parent = groupingObject.transform;

        receiver = gameObject.AddComponent<JSReceiver>();
        receiver.SetCallback(OnResponse);
        GameObject.DontDestroyOnLoad(gameObject);

        string script = CreateRequest();
        Application.ExternalEval(script);

        while (waiting)
        {
            yield return null;
        }

        result = ParseResponse(response);

        if(autoDestroy)
        {
            Utils.SafeDestroy(gameObject);
        }
    }
        
    /// <summary>
    /// Cancels the request.
    /// </summary>
    public void Cancel()
    {
        // DoHandle resets cancelled and waiting at its start, so a Cancel made before the run
        // begins has no effect.
        cancelled = true;
        OnCancel();
        OnResponse(string.Empty);
    }

    public void OnResponse(string message)
    {
        this.response = message;
        this.waiting = false;
    }

    protected virtual void OnCancel()
    {
    }
}
