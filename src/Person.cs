using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A general facebook user.
/// </summary>
public class Person {

	/// <summary>
	/// Instances are shared per id: Create hands back the pooled object and ignores the new name
	/// and picture url.
	/// </summary>
	static protected Dictionary<string, Person> pool = new Dictionary<string, Person>();
	
	static protected string[] supportedImages = new string[] {".jpg", ".jpeg", ".png"};

	/// <summary>
	/// The default user profile picture unless specified differently.
	/// </summary>
	protected static Texture2D _defaultPicture = null;
	
	public static Texture2D defaultPicture {
		get {
			if(_defaultPicture == null) {
				_defaultPicture = (Texture2D)Resources.Load("default_user_pic");
			
				//Never get rid of the default picture
				UnityEngine.Object.DontDestroyOnLoad(_defaultPicture);
			}
			
			return _defaultPicture;
		}
	}
	
	/// <summary>
	/// Gets the ID of the person.
	/// </summary>
	/// <value>
	/// The I.
	/// </value>
	public string id {get; protected set;}

	/// <summary>
	/// The facebook nickname of this user
	/// </summary>
	public string name {get; protected set;}
	
	/// <summary>
	/// The firstname of this person
	/// </summary>
	public string firstName {get; protected set;}
	
	/// <summary>
	/// The url to the person's profile picture.
	/// </summary>
	public string pictureUrl {get; protected set;}

	/// <summary>
	/// Whether the person's profile picture has already been loaded.
	/// </summary>
	/// <value>
	/// <c>true</c> if pic loaded; otherwise, <c>false</c>.
	/// </value>
	protected bool picLoaded { get; private set; }
	
	/// <summary>
	/// Ged the actual profile picture.
	/// </summary>
	/// <value>
	/// The picture.
	/// </value>
	public Texture2D picture {get; protected set;}
	
	Person() {
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="Person"/> class.
	/// </summary>
	/// <param name='id'>
	/// User ID.
	/// </param>
	/// <param name='name'>
	/// The User's nickname/name
	/// </param>
	/// <param name='firstName'>
	/// The user's firstName.
	/// </param>
	/// <param name='pictureUrl'>
	/// The url to the user's icon.
	/// </param>
	Person(string id, string name, string firstName, string pictureUrl) {		
		this.id = id;
		this.name = name;
		this.firstName = firstName;
		this.pictureUrl = pictureUrl;
		
		if(defaultPicture == null) {
			picture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		}
		else {
			//Create picture as a copy of the default one so that we can override it without
			//actually changing the default one.
			//Will be overwritten once it is loaded.
			picture = new Texture2D(defaultPicture.width, defaultPicture.height, TextureFormat.RGBA32, false);
			// The copy keeps the default untouched, since LoadImageIntoTexture later overwrites
			// this texture in place.
			picture.SetPixels(defaultPicture.GetPixels());
			picture.Apply();
		}
		
		//Never get rid of the pic
		UnityEngine.Object.DontDestroyOnLoad(picture);
	}

	/// <summary>
	/// Create the specified id, name, firstName and pictureUrl.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	/// <param name='name'>
	/// Name.
	/// </param>
	/// <param name='firstName'>
	/// First name.
	/// </param>
	/// <param name='pictureUrl'>
	/// Picture url.
	/// </param>
	public static Person Create(string id, string name, string firstName, string pictureUrl) {
		Person r;
		if(pool.ContainsKey(id)) {
			r = pool[id];
		}
		else {
			r = new Person(id, name, firstName, pictureUrl);
			pool.Add(id, r);
		}
		
		return r;
    }

	/// <summary>
	/// Create the specified data.
	/// </summary>
	/// <param name='data'>
	/// Data.
	/// </param>
	public static Person Create(Hashtable data) {
		//Get id
		string pId = data.ContainsKey("uid") ? data["uid"].ToString() : data["id"].ToString();
		string pName = data["name"].ToString();
		string pFirstName = data["first_name"].ToString();
		string pImageUrl = 
			data.ContainsKey("pic_square") ? data["pic_square"].ToString() :
			data["picture"].ToString();
		
		return Create(pId, pName, pFirstName, pImageUrl);
	}
	
	public static Person Create(string json) {
		ArrayList rawUser = JSON.JsonDecode(json) as ArrayList;
		// Only the first user in the decoded array is used; an empty array or non-array JSON
		// throws here.
		Hashtable userData = rawUser[0] as Hashtable;
		return Create(userData);
	}
	
	/// <summary>
	/// Loads the user's profile picture.
	/// </summary>
	public Coroutine LoadPicture() {
		return LoadPicture(false);
	}
	
	/// <summary>
	/// Loads the user's profile picture.
	/// </summary>
	/// <param name='forceReload'>
	/// If set to <c>true</c> the pic will even be loaded if it has been loaded before. Useful to refresh the pic.
	/// </param>
	public Coroutine LoadPicture(bool forceReload) {
		return Coroutines.Run(LoadPictureImpl(forceReload));
	}
	
	protected IEnumerator LoadPictureImpl(bool reload) {
    	if(picLoaded && !reload) {
			yield break;
		}
		if(!IsSupportedImage(pictureUrl)) {
			yield break;
		}
		
		// Marked loaded before the download, so a failed download is not retried unless
		// forceReload is set.
		picLoaded = true;
		
		WWW www = new WWW(pictureUrl);
		yield return www;
			
		if(string.IsNullOrEmpty(www.error)) {
			www.LoadImageIntoTexture(picture);
			Debug.Log(string.Format("Picture loaded for {0} ({1}):\n{2} ({3})",
				this.name, this.id, this.pictureUrl, picture.format.ToString()));
		}
		else {
			Debug.LogError("Error downloading personal picture. (" + ToString() + ")");
		}	
	}
	
	public static bool IsSupportedImage(string url) {
		foreach(string ending in supportedImages) {
			// Case-sensitive suffix check, so a url ending in .PNG or carrying a query string
			// counts as unsupported.
			if(url.EndsWith(ending)) {
				return true;
			}
		}
		return false;
	}
	
	public override string ToString() {
		return "(id: " + id + ", name: " + name +
					  ", firstName: " + firstName +
					  ", picture: " + pictureUrl + ")";
	}
	
	public override bool Equals(System.Object obj) {
		if(!(obj is Person)) {
            return false;
        }
	
		return this == (Person)obj;
	}
	
	public override int GetHashCode() {
		// Hash and equality both rest on id alone, matching operator ==.
		return id.GetHashCode();
	}
	
	public static bool operator ==(Person a, Person b) {
		// Reference check first: two nulls are equal, and the casts below avoid calling ==
		// recursively.
		if(System.Object.ReferenceEquals(a, b)) {
			return true;
		}
		
		//If either is null then they are not identical
		if(((System.Object)a == null) || ((System.Object)b == null)) {
			return false;
		}
		
		//Otherwise the IDs decide
		return a.id == b.id;
	}
	
	public static bool operator !=(Person a, Person b) {
		return !(a == b);
	}
}
