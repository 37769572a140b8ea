using UnityEngine;

//===================================
// GameBasic
//-----------------------------------

/// <summary>
/// Base of every scene controller. The scene's root carries it, tagged GameState, and the actors
/// and effects reach the scene through it.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public abstract class GameBasic : MonoBehaviour {

	public abstract void play_wave(int idx);

	public abstract void GUIGameEndMode_Destory();

	public abstract void did_fade_end();

	public virtual void success_purchase(GooglePurchase info) {
	}

	public virtual void failed_purchase(string message) {
	}

	public virtual void return_landscapecolor() {
	}

	public virtual void set_camera_shake(int type) {
	}

	public virtual void set_mobregen_clear() {
	}

	public virtual int get_mobindex() {
		return 0;
	}

	public virtual void run_skillanim(GPlayer plr, int indexskill) {
	}

	public virtual GameObject create_enemy(int kind, bool sametime = false) {
		return null;
	}

	public virtual void set_die_hero(GameObject ob) {
	}
}
