/// <summary>
/// Loan payment event dated by week. Firing pays its value, halved in Easy mode and skipped in Debt
/// mode, and ends the game when the payment fails.
/// </summary>
public class PaymentEventStruct : EventStruct {
	public string Key; // PaymentPhase1
	public int Value; // 10000

	public PaymentEventStruct(string id, string desc, int w, string key, int value) {
		// Turns the week into a day index using the number of Constants.Days names, minus one,
		// then splits it into year, month and day with 12 months of four 7-day weeks. With 7
		// names, week 4 gives 27: year 0, month 0, day 27.
		w = w * System.Enum.GetNames(typeof(Constants.Days)).Length - 1;
		int year = w / (12 * 4 * 7);
		w %= (12 * 4 * 7);
		int month = w / (4 * 7);
		w %= (4 * 7);

		_Initialize(id, Constants.EventCategory.Payment, desc, w, month, year);

		Key = key;
		Value = value;
	}

	protected void _OnLoadAutosave() {
		GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty);
		GuiGlobals.Instance.ForceLoadAutosave();
	}

	protected void _OnRestartGame() {
		GuiGlobals.Instance.RestartGameFromGameOver();
	}

	public override void FireEvent() {
		int nValue = Value;

		// Debt
		if (PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Debt) {
			return;
		}

		if (PlayerGlobals.Instance.GetGameMode() == Constants.GameMode.Easy) {
			nValue /= 2;
		}

		// While money is still owed a success popup shows; once nothing is owed the loan unlock is
		// granted instead. The shop is saved only if the world has started.
		if (PlayerGlobals.Instance.PayLoan(nValue)) {
			if (PlayerGlobals.Instance.GetOwedAmount() > 0) {
				GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE2);
				GuiGlobals.Instance.RevealPopup(string.Format("You've made a payment of [B7FFC1]{0:n0}[-] in time for the deadline.\nKeep it up!", nValue), "PAYMENT SUCCESS!", "popup00");
			} else {
				if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.Pay_Off_Student_Loan)) {
				}
			}
			if (GuiGlobals.Instance.IsWorldStarted()) {
				PlayerGlobals.Instance.SaveShopData();
			}
		} else {
			_GameOver();
		}
	}

	void _OnClickOk() {
		GuiGlobals.Instance.ShowSimpleOptionMessage(string.Empty);
		GuiGlobals.Instance.ShowTransition(new VoidCallback(_LoadAutoSave));
	}

	void _LoadAutoSave() {
		GuiGlobals.Instance.ForceLoadAutosaveSwitchEasy();
	}
}
