using UnityEngine;
using System;

/// <summary>
/// A simple class to provide references of any kind easily by ID.
/// In initial use is for parallax skyes.
/// </summary>
public class ObjectProvider : MonoBehaviour {
	
	#region INSPECTOR_ACCESSIBLE_VARIABLES
	
	public string providerID;
	
	[Serializable] public class ObjectInfo {
		public UnityEngine.Object _object;
		public string id;
		
		public ObjectInfo(UnityEngine.Object _object, string id) {
			this._object = _object;
			this.id = id;
		}
	}
	
	public ObjectInfo[] objects;
	
	#endregion
		
	#region PUBLIC_METHODS
	
	/// <summary>
	/// Get an object based on its ID and type.
	/// </summary>
	/// <param name='id'>
	/// The ID of the object as set via inspector.
	/// </param>
	/// <returns>
	/// Returns the object with the given ID. If not found Null will be returned. If the
	/// object is found but its type does not match <T> an InvalidCastException will be thrown.
	/// </returns>
	/// <exception cref='InvalidCastException'>Thrown when the object is found, but its type
	/// does not match the type as specified in <T>.
	/// </exception>
	public T GetItem<T>(string id) where T: class {
		UnityEngine.Object o = GetItem(id);
		if(o == null) {
			return null;
		}
	
		// The as cast yields null on a type mismatch, which is why an existing object of the wrong
		// type throws below instead of returning null.
		T tObject = o as T;
		
		if(tObject == null) {
			throw new InvalidCastException("You called GetItem with type: " + typeof(T).Name + ", but the object matching id " + id + " is not of type " + typeof(T).Name);
		}
		
		return tObject;
	}
	
	/// <summary>
	/// Gets an object based on its ID.
	/// </summary>
	/// <returns>
	/// The item.
	/// </returns>
	/// <param name='id'>
	/// Object ID.
	/// </param>
	public UnityEngine.Object GetItem(string id) {
		// Linear scan in array order; with duplicate ids the first entry wins. Throws if objects
		// is null.
		foreach(ObjectInfo item in objects) {
			if(item.id == id) {
				return item._object;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Get all items as an array.
	/// </summary>
	public UnityEngine.Object[] GetItems() {
		// An empty array returns null rather than an empty array, so callers must null-check.
		if(objects.Length > 0) {
			//This has to be done as returning the field objects would make it
			//possible to change the elements of the array without spection.
			//Therefore a new array is returned.
			UnityEngine.Object[] tReturn = new UnityEngine.Object[objects.Length];
			
			for(int i = 0; i < objects.Length; i++) {
				tReturn[i] = objects[i]._object;
			}
			
			return tReturn;
		}
		else {
			return null;
		}
	}
	
	/// <summary>
	/// Disposes the object provider.
	/// Call whenever the objects this object provider provides are no longer needed.
	/// </summary>
	public void Dispose() {
		// Destroys the whole GameObject, not just this component, so every sibling component goes
		// too.
		Destroy(gameObject);
	}
	
	#endregion
}
