// Covers the screen while a scene loads.
public class LoadingPanel : UIControl
{
	public void FadeIn()
	{
		SetVisible(true);
	}

	public void FadeOut()
	{
		SetVisible(false);
	}
}
