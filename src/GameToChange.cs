/*
 * Frees memory between scenes, collecting garbage and unused assets, then loads the scene whose
 * index is held in the static m_to_idx.
 */
using UnityEngine;

public class GameToChange : MonoBehaviour {
    public static int m_to_idx = 1;
    
    void Awake() {
    }
    
    void OnDestroy() {
    }
    
    void Start() {
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        Resources.UnloadUnusedAssets();
        Application.LoadLevel( m_to_idx );
    }
    
    // Update is called once per frame
    void Update () {
    }
}
