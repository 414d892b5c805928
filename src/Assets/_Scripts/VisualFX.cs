using UnityEngine;

// An effect prefab; the instance removes itself after its lifetime.
public class VisualFX : MonoBehaviour
{
	public float m_lifetime = 1f;

	void Update()
	{
		m_lifetime -= Time.deltaTime;
		if (m_lifetime <= 0f)
			Destroy(gameObject);
	}
}
