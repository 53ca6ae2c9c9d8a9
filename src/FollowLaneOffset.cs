/*
 * Each frame after Game finishes initialising, this object's x is set to its starting x minus the
 * player car's lane offset, leaving y and z alone. Start keeps it disabled until then, so
 * LateUpdate never reads an unset startPos.
 */
using UnityEngine;
using System.Collections;

public class FollowLaneOffset : MonoBehaviour 
{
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

	Transform _trans;
	Transform trans
	{
		get
		{
			if(_trans == null)
			{
				_trans = transform;
			}
			return _trans;
		}
	}

	Vector3 startPos;

	IEnumerator Start()
	{
		enabled = false;

		yield return game.WaitForInit();

		startPos = trans.position;

		enabled = true;
	}

	void LateUpdate () 
	{
		trans.position = new Vector3(startPos.x + -game.playerCar.laneOffset, trans.position.y, trans.position.z);
	}
}
