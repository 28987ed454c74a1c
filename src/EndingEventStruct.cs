/// <summary>
/// When fired outside Debt mode, runs a transition that then suspends the world for the endings; in
/// Debt mode it does nothing.
/// </summary>
public class EndingEventStruct : EventStruct {

	public EndingEventStruct(string category, Constants.EventCategory type, string desc, int d, int m = -1, int y = -1) :
	base(category, type, desc, d, m, y) {
	}

	public override void FireEvent() {
		if (PlayerGlobals.Instance.GetGameMode() != Constants.GameMode.Debt) {
			GuiGlobals.Instance.ShowTransition2(new VoidCallback(GuiGlobals.Instance.SuspendWorldForEndings));
		}
	}
}
