//===================================
// GameEnding
//-----------------------------------

/// <summary>
/// Scene 6, after the last world's boss: as the prologue, but butNext marks the game cleared.
/// </summary>
public class GameEnding : GamePrologue {

	protected override void set_seen() {
		define._iscleared	= 1;
	}
}
