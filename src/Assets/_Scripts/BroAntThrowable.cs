using UnityEngine;

// A rock lying on the level that a bro-ant can throw; it flashes while a previewed path crosses it.
public class BroAntThrowable : Unit
{
	public GridCoords m_gridPosition;
	public SpriteRenderer m_spriteRenderer;
	public Color m_flashColor = Color.red;
	public bool m_flashing { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		SetPosition(m_gridPosition.Center());
	}

	void Update()
	{
		if (m_flashing && m_spriteRenderer)
			m_spriteRenderer.color = Color.Lerp(Color.white, m_flashColor, Mathf.Abs(Mathf.Sin(Time.unscaledTime * 4f)));
	}

	public void StartFlashing()
	{
		m_flashing = true;
	}

	public void StopFlashing()
	{
		m_flashing = false;
		if (m_spriteRenderer)
			m_spriteRenderer.color = Color.white;
	}
}
