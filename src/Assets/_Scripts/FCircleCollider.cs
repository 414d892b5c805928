/*
 * Holds a fixed-point circle radius; EnemyUnit references one as m_circleCollider.
 */
using UnityEngine;

public class FCircleCollider : MonoBehaviour
{
	public FixedPoint m_radius = 0.25f;
}
