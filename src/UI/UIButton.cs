namespace UI
{
	// The game's button: EZGUI's, whose CONTROL_STATE (with NEW_ACTIVE and NEW_UNAVAILABLE) it shares.
	// A button shown as not available (NEW_UNAVAILABLE) takes no input.
	public class UIButton : global::UIButton
	{
		public override bool controlIsEnabled
		{
			get { return base.controlIsEnabled && controlState != CONTROL_STATE.NEW_UNAVAILABLE; }
			// Setting true leaves input off while the state stays NEW_UNAVAILABLE.
			set { base.controlIsEnabled = value; }
		}
	}
}
