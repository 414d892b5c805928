/*
 * Instantiates a copy of an effect prefab at a fixed-point map position on the z = 0 plane,
 * ignoring a null prefab.
 */
using UnityEngine;

public class VFXManager : MonoBehaviour
{
	private static VFXManager m_instance;

	public static VFXManager Get()
	{
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;
	}

	public void CreateAtPoint(VisualFX fx, FVector2 point)
	{
		if (fx == null)
			return;

		VisualFX instance = Instantiate(fx);
		instance.transform.position = new Vector3(point.x, point.y, 0f);
	}
}
