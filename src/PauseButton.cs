/*
 * Toggles the game's pause when clicked, finding the tagged Game lazily on first use.
 */
using UnityEngine;

public class PauseButton : HUDIconButton {
	private Game _game = null;
	public Game game {
		get {
			if (_game == null) {
				_game = Utils.GetComponentWithTag<Game>();
			}
			return _game;
		}
	}
	
	protected override void OnClick () {
		game.TogglePause();
	}
}
