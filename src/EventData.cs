/*
 * Keeps subscriber lists for events with zero, one or two arguments. Subscribe ignores a delegate
 * that is already listed, so each one runs once per Invoke. Invoke walks the list from the end, so
 * the most recent subscriber is called first, and removing a null entry mid-loop does not shift
 * the entries still to be visited. Unsubscribe is private, so outside code cannot remove a
 * subscriber.
 */
using System;
using System.Collections.Generic;


public class EventData
{
	List<System.Action> callbacks = new List<System.Action>();


	public void Subscribe(System.Action action)
	{
		// Contains uses delegate equality, so the same method on the same target counts as a
		// duplicate.
		if(!callbacks.Contains(action))
			callbacks.Add(action);
	}
	

	void Unsubscribe(System.Action action)
	{
		if(callbacks.Contains(action))
			callbacks.Remove(action);
	}


	public void Invoke()
	{
		for(int i = callbacks.Count - 1; i >= 0;i --)
		{
			System.Action callback = callbacks[i];
			if(callback == null)
				Unsubscribe(callback);
			else
				callback();
		}
	}
}




public class EventData<T1>
{
	public delegate void Type(T1 arg1);

	List<Type> callbacks = new List<Type>();


	public void Subscribe(Type action)
	{
		if(!callbacks.Contains(action))
			callbacks.Add(action);
	}


	void Unsubscribe(Type action)
	{
		if(callbacks.Contains(action))
			callbacks.Remove(action);
	}


	public void Invoke(T1 arg1)
	{
		for(int i = callbacks.Count - 1; i >= 0; i--)
		{
			Type callback = callbacks[i];
			if(callback == null)
				Unsubscribe(callback);
			else
				callback(arg1);
		}
	}
}



public class EventData<T1, T2>
{
	public delegate void Type(T1 arg1, T2 arg2);

	List<Type> callbacks = new List<Type>();


	public void Subscribe(Type action)
	{
		if(!callbacks.Contains(action))
			callbacks.Add(action);
	}


	void Unsubscribe(Type action)
	{
		if(callbacks.Contains(action))
			callbacks.Remove(action);
	}


	public void Invoke(T1 arg1, T2 arg2)
	{
		for(int i = callbacks.Count - 1; i >= 0; i--)
		{
			Type callback = callbacks[i];
			if(callback == null)
				Unsubscribe(callback);
			else
				callback(arg1, arg2);
		}
	}
}
