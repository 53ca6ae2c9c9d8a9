/*
 * Cycles a renderer's material through a list of textures at a fixed interval, holding the current
 * frame while the game is over or not playing. Start gives the renderer its own copy of the
 * assigned material, so only this object changes.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (Renderer))]
public class TextureAnimation : MonoBehaviour 
{
	Renderer _ren;
	Renderer ren
	{
		get
		{
			if(_ren == null)
			{
				_ren = GetComponent<Renderer>();
			}
			return _ren;
		}
	}

	Game _game;
	Game game
	{
		get
		{
			if(_game == null)
			{
				_game = Utils.GetComponentWithTag<Game>();
			}
			return _game;
		}
	}

	public Material material;
	public Texture2D[] textures;

	public float interval = 0.1f;

	void Start()
	{
		material = new Material(material);
		material.name += "_animated"; 
		ren.material = material;
		StartCoroutine(DoAnimation());
	}

	void OnDestroy()
	{
		// The copy made in Start goes with this object.
		Destroy(material);
	}

	IEnumerator DoAnimation()
	{
		int index = 0;
		
		while(true)
		{
			// With no textures the coroutine ends for good; adding textures later does not restart
			// it.
			if(textures.Length <= 0)
			{
				yield break;
			}

			if(game.gameover || !game.playing)
			{
				yield return null;
				continue;
			}

			material.mainTexture  = textures[index];
			
			// With 3 textures the index runs 0, 1, 2, 0.
			index = (index + 1) % textures.Length;
			
			yield return new WaitForSeconds(interval);
		}
	}
}
