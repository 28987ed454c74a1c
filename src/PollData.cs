/// <summary>
/// Holds one poll: a quest id, sprite, title, text, two options each with a result text, and an
/// unlock id. The constructor fills a protected set and a public set of fields with the same
/// values. The quest and unlock strings are converted to enum ids by DataGlobals, once for each
/// set. Nothing links the two sets afterwards, so changing a public field leaves its protected
/// counterpart unchanged.
/// </summary>
public class PollData {
	protected Constants.UnlockId questId;
	protected string sprite;
	protected string title;
	protected string text;
	protected string option1_text;
	protected string option1_result;
	protected string option2_text;
	protected string option2_result;
	protected Constants.UnlockId unlockId;

	public Constants.UnlockId QuestId;
	public string Sprite;
	public string Title;
	public string Text;
	public string Option1_Text;
	public string Option1_Result;
	public string Option2_Text;
	public string Option2_Result;
	public Constants.UnlockId UnlockId;

	public PollData(string quest, string sprite, string title, string text,
	                 string opt1, string opt1r, string opt2, string opt2r,
	                 string unlock) {
		this.questId = DataGlobals.Instance.GetUnlockIdEnum(quest);
		this.sprite = sprite;
		this.title = title;
		this.text = text;
		this.option1_text = opt1;
		this.option1_result = opt1r;
		this.option2_text = opt2;
		this.option2_result = opt2r;
		this.unlockId = DataGlobals.Instance.GetUnlockIdEnum(unlock);

		this.QuestId = DataGlobals.Instance.GetUnlockIdEnum(quest);
		this.Sprite = sprite;
		this.Title = title;
		this.Text = text;
		this.Option1_Text = opt1;
		this.Option1_Result = opt1r;
		this.Option2_Text = opt2;
		this.Option2_Result = opt2r;
		this.UnlockId = DataGlobals.Instance.GetUnlockIdEnum(unlock);
	}
}
