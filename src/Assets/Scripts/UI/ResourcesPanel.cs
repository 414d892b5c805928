using System.Collections;
using UnityEngine;

// The player's eggs, flour and spice; an eggbird back from an ability rests here before its egg is ready again.
public class ResourcesPanel : UIControl
{
	public UILabel m_eggsLabel;
	public UILabel m_flourLabel;
	public UILabel m_spiceLabel;
	public UIControl m_spiceTutorial2;
	public float m_eggbirdRestTime = 3f;

	void Update()
	{
		Resources resources = Player.Get().m_resources;
		m_eggsLabel.SetText(resources.workers);
		m_flourLabel.SetText(resources.gold);
		m_spiceLabel.SetText(resources.upgradium);
	}

	public void EggbirdBeginRest()
	{
		AnimationSystem.TriggerAnim(m_animator, AnimTriggers.rest);
		StartCoroutine(EggbirdRest());
	}

	private IEnumerator EggbirdRest()
	{
		yield return new WaitForSeconds(m_eggbirdRestTime);
		Player.Get().ModifyWorkers(1);
	}

	public void HideSpiceTutorial2()
	{
		m_spiceTutorial2.SetVisible(false);
	}
}
