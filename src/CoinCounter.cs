/*
 * Counts coins from the player's travelled distance: startingCoins plus intervalCoins for each
 * whole interval. For example, 2500 distance with interval 1000 and intervalCoins 1 gives the
 * start plus 2.
 */
using UnityEngine;


public class CoinCounter : MonoBehaviour
{
	public int startingCoins = 0;
	public int intervalCoins = 1;
	public float interval = 1000;

	Game _game;
	Game game
	{
		get { return _game ?? (_game = Utils.GetComponentWithTag<Game>()); }
	}


	/// <summary>
	/// Distance into the current interval, not a fraction of it. It is 0 until the game is
	/// initialized.
	/// </summary>
	public float progress { get { return game.initialized ? (game.playerCar.distanceTravelled % interval) : 0; } }
	public int coinsEarned { get { return game.initialized ? (startingCoins + Mathf.FloorToInt(game.playerCar.distanceTravelled / interval) * intervalCoins) : startingCoins; } }
}
