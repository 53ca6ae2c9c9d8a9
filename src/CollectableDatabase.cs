/*
 * Pages collectable cards from the server, capacity cards at a time, and downloads their pictures.
 * Load destroys the current pictures and requests the page at a non-negative offset. It then
 * replaces the array and the paging flags, and starts every picture download at once before
 * waiting on each. Each CollectableInfo starts with a clear 1x1 placeholder texture that downloads
 * are written into. Cancelling sets a flag that the download loop checks every frame; one frame
 * later the texture is destroyed and a fresh placeholder is made.
 */
using System;
using System.Collections;
using UnityEngine;


public class CollectableDatabase : MonoBehaviour
{
	public int capacity = 8;
	public CollectableInfo[] collectables = new CollectableInfo[0];


	public int currentOffset { get; private set; }
	public bool loading { get; private set; }
	public bool hasPrev { get; private set; }
	public bool hasNext { get; private set; }


	public CollectableInfo GetCollectable(int id)
	{
		return Array.Find(collectables, new Predicate<CollectableInfo>(ci => ci.id == id));
	}


	public Coroutine LoadPrev()
	{
		return Load(currentOffset - capacity);
	}


	public Coroutine LoadNext()
	{
		return Load(currentOffset + capacity);
	}


	public Coroutine Load(int offset)
	{
		return StartCoroutine(_Load(offset));
	}


	IEnumerator _Load(int offset)
	{
		// A load requested while another is running is dropped, not queued, and its coroutine ends
		// at once.
		if(loading)
			yield break;

		loading = true;

		// Clean up current loaded collectables
		foreach(CollectableInfo collectable in collectables)
		{
			collectable.DestroyPicture();
		}

		// Load new ones
		currentOffset = Mathf.Max(offset, 0);
		GetCardRequest req = new GetCardRequest(currentOffset, capacity);
		yield return req.Start();

		collectables = req.result.ToArray();
		hasPrev = req.hasPrev;
		hasNext = req.hasNext;

		loading = false;

		StartCoroutine(LoadPictures());
	}


	IEnumerator LoadPictures()
	{
		Coroutine[] loads = new Coroutine[collectables.Length];
		for(int i = 0; i < collectables.Length; i++)
		{
			loads[i] = collectables[i].LoadPicture();
		}

		foreach(Coroutine c in loads)
		{
			yield return c;
		}
	}


	public int FirstOfPageWithCard(int id)
	{
		// Rounds down to the start of the page holding the card: with capacity 8, id 13 gives 8.
		return id - id % capacity;
	}
}


public class CollectableInfo
{
	public string pictureUrl;
	public Texture2D picture;
	public int id;
	public int cost;


	public CollectableInfo(int id, string pictureUrl, int cost)
	{
		this.id = id;
		this.pictureUrl = pictureUrl;
		this.cost = cost;

		picLoaded = false;

		CreatePicturePlaceHolder();
	}


	public bool picLoaded { get; private set; }
	public bool loadingInterrupted { get; private set; }

	// Properties
	public bool purchased
	{
		get { return Profile.activeProfile.HasCollectable(id); }
	}


	void CreatePicturePlaceHolder()
	{
		picture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		picture.SetPixel(0, 0, Color.clear);
		picture.Apply();
	}


	public Coroutine LoadPicture()
	{
		return Coroutines.Run(_LoadPicture());
	}


	IEnumerator _LoadPicture()
	{
		if(picLoaded)
			yield break;

		if(!Person.IsSupportedImage(pictureUrl))
			yield break;

		WWW www = new WWW(pictureUrl);
		while(!www.isDone && !loadingInterrupted)
		{
			yield return null;
		}

		if(www.isDone)
		{
			if(string.IsNullOrEmpty(www.error))
			{
				Texture2D temp = www.texture;
				// An image no larger than 8 pixels on either side is not copied, so the
				// placeholder stays, yet picLoaded is still set.
				if(temp.width > 8 && temp.height > 8)
					www.LoadImageIntoTexture(picture);

				UnityEngine.Object.Destroy(temp);
				picLoaded = true;
			}
			else
			{
				Debug.LogError("Error downloading collectable picture. (" + pictureUrl + ")");
			}
		}

		// Disposed also when interrupted, which stops the unfinished download.
		www.Dispose();

		loadingInterrupted = false;
	}


	public Coroutine DestroyPicture()
	{
		return Coroutines.Run(_CancelPictureLoading());
	}


	IEnumerator _CancelPictureLoading()
	{
		loadingInterrupted = true;
		// Waiting one frame lets a running download loop see the flag and dispose its request
		// before the texture it writes into is destroyed.
		yield return null;

		UnityEngine.Object.Destroy(picture);
		CreatePicturePlaceHolder();
	}
}
