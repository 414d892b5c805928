// The wave editor's spawn points; a click selects one.
public class SpawnPointList : UIList
{
	public UILabel m_selectedPointLabel;
	public WaveEditorPanel m_waveEditorPanel;

	public override void ListButtonClicked(string buttonText)
	{
		m_selectedPointLabel.SetText(buttonText);
		m_waveEditorPanel.SpawnPointSelected(buttonText);
	}
}
