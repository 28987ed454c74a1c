/// <summary>
/// An event whose firing does nothing; its constructor leaves every base field at its default.
/// </summary>
public class ContestEventStruct : EventStruct {

	public ContestEventStruct() {
	}

	public override void FireEvent() {
	}
}
