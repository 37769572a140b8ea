using UnityEngine;

//===================================
// GamePrologue
//-----------------------------------

/// <summary>
/// Scene 5, shown once on a new game: butNext marks the prologue seen, saves and goes to the lobby.
/// </summary>
public class GamePrologue : GameBasic {

	void Start () {
		AutoFade.Instance.stop_loading();
	}

	protected virtual void set_seen() {
		define._prologue	= 1;
	}

	void OnClickButtonUp(string type) {
		if ( type == "butNext" )
		{
			set_seen();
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
		Debug.Log("did_fade_end : " + name);
	}
}
