/// <summary>
/// Holds the side a ledge jump goes to.
/// </summary>
public class ledgeTrigger
{
	public enum TriggerDirection
	{
		Left,
		Right
	}
}
