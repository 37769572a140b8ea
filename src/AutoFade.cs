using UnityEngine;
using System.Collections;

//===================================
// AutoFade
//-----------------------------------

/// <summary>
/// Every scene change: fades out, loads the change scene 0 (GameToChange frees memory and loads the
/// target), fades in, then sends did_fade_end to the new scene's GameState. Kept across scenes.
/// </summary>
public class AutoFade : MonoBehaviour {

	//-------------------
	static private AutoFade	m_instance		= null;
	public bool				m_Fading		= false;
	private GameObject		m_loading		= null;

	static public AutoFade Instance {
		get {
			if ( m_instance == null )
			{
				m_instance	= new GameObject("AutoFade").AddComponent<AutoFade>();
				DontDestroyOnLoad(m_instance);
			}
			return m_instance;
		}
	}

	/// <summary>
	/// A change asked for while another one runs is ignored.
	/// </summary>
	static public void LoadLevel(int level, float fadeOut, float fadeIn, Color color) {
		if ( Instance.m_Fading ) return;
		Instance.StartCoroutine(Instance.fade(level, fadeOut, fadeIn));
	}

	IEnumerator fade(int level, float fadeOut, float fadeIn) {
		m_Fading	= true;
		yield return new WaitForSeconds(fadeOut);

		GameToChange.m_to_idx	= level;
		Application.LoadLevel(0);
		yield return null;
		while ( Application.loadedLevel != level )
			yield return null;

		yield return new WaitForSeconds(fadeIn);
		m_Fading	= false;

		GameObject	_gs	= GameObject.FindWithTag("GameState");
		if ( _gs != null )
			_gs.SendMessage("did_fade_end", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The loading panel stays across the change until the new scene calls stop_loading.
	/// </summary>
	public void start_loading() {
		if ( m_loading == null )
		{
			m_loading	= Instantiate(Resources.Load("prefabs/Loading")) as GameObject;
			DontDestroyOnLoad(m_loading);
		}
	}

	public void stop_loading() {
		if ( m_loading != null )
		{
			DestroyImmediate(m_loading);
			m_loading	= null;
		}
	}
}
