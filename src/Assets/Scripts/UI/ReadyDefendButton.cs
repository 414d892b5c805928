// Ready: the night begins.
public class ReadyDefendButton : UIButton
{
	public void ReadyButtonSetEnabled(bool enabled)
	{
		SetEnabled(enabled);
	}

	/// <summary>
	/// A click on a disabled button does nothing, so disabling it holds back the night.
	/// </summary>
	public void Click()
	{
		if (IsEnabled())
			GameSystem.Get().StartNight();
	}
}
