using UnityEngine;

//===================================
// GameEnding
//-----------------------------------

/// <summary>
/// Scene 6, after the last world's boss: butNext marks the game cleared, saves and goes to the lobby.
/// </summary>
public class GameEnding : GameBasic {

	void OnClickButtonUp(string type) {
		if ( type == "butNext" )
		{
			define._iscleared	= 1;
			define.Instance.save_information();

			AutoFade.Instance.start_loading();
			AutoFade.LoadLevel(3, 1.5f, 1.5f, Color.black);
		}
	}

	public override void play_wave(int idx) {
	}

	public override void GUIGameEndMode_Destory() {
	}

	public override void did_fade_end() {
		Debug.Log("did_fade_end : GameEnding");
	}
}
