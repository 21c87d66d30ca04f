namespace UI
{
	// The game's button: EZGUI's, whose CONTROL_STATE (with NEW_ACTIVE and NEW_UNAVAILABLE) it shares.
	public class UIButton : global::UIButton
	{
	}
}
