using UnityEngine;

// A plant: harvesting pays out its value at once (a negative workers part is the eggs the harvest takes).
public class Harvestable : MonoBehaviour
{
	public Resources m_resourceValue;
	public FixedPoint m_harvestTime = 2;
}
