/*
 * Draws a path either as one main line or as a set of child lines built from a prefab, one per
 * vertex list, and can pulse them toward an error color. The owner must call FrameUpdate each
 * frame for the pulse to advance, and StopErrorFlashing to restore the normal color on every line.
 * m_visible is remembered, so every point update reapplies the last visibility set through
 * SetVisible.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathingLine : MonoBehaviour {
    public LineRenderer m_lineRenderer;
    public float m_grasshopperFlyZ = -0.5f;
    public Color m_color;
    public Color m_errorColor;

    public bool m_visible = true;

    public GameObject m_grasshopperLinePrefab;

    private const float m_errorFlashCycleTime = 0.5f;
    private List<LineRenderer> m_grasshopperLineRenderers = new List<LineRenderer>();
    private bool m_errorFlashing = false;
    private float m_errorFlashTimer = 0.0f;

    void Start () {
        //This can't be set on the prefab.
        m_lineRenderer.sortingLayerName = "Sprites";
	}

    public void FrameUpdate() {
        //Flashing Code
        if (m_errorFlashing) {
            // The timer wraps every half second, making a sawtooth. At 0.6 s it becomes 0.1, so
            // the blend factor drops from near 1 back to 0.2 and the color snaps back toward
            // normal.
            m_errorFlashTimer += Time.deltaTime;
            if (m_errorFlashTimer > m_errorFlashCycleTime) {
                m_errorFlashTimer -= m_errorFlashCycleTime;
            }
            
            Color currColor = Color.Lerp(m_color, m_errorColor, m_errorFlashTimer / m_errorFlashCycleTime);

            // While child lines exist, only they pulse and the main line keeps its color.
            if (m_grasshopperLineRenderers.Count > 0) {
                for (int i = 0; i < m_grasshopperLineRenderers.Count; i++) {
                    m_grasshopperLineRenderers[i].startColor = currColor;
                    m_grasshopperLineRenderers[i].endColor = currColor;
                }
            }
            else {
                m_lineRenderer.startColor = currColor;
                m_lineRenderer.endColor = currColor;
            }
        }
    }

    public void SetPoints(List<Vector3> points) {
        int count = points.Count;
        m_lineRenderer.positionCount = count;
        for (int i = 0; i < count; i++) { 
            m_lineRenderer.SetPosition(i, points[i]);
        }
        // Activation follows m_visible, so new points do not reveal a line hidden with
        // SetVisible(false).
        gameObject.SetActive(m_visible);
    }

    public void SetGrasshopperPoints(List<List<Vector3>> vertLists) {
        //Destroy any previous line renders
        for (int i = 0; i < m_grasshopperLineRenderers.Count; i++) {
            // Old child lines are destroyed and the list cleared before new ones are built, so the
            // list holds only the current set and flashing touches no stale lines.
            Destroy(m_grasshopperLineRenderers[i].gameObject);
        }
        m_grasshopperLineRenderers.Clear();

        for (int j = 0; j < vertLists.Count; j++) {
            GameObject newGrasshopperLineGO = Instantiate(m_grasshopperLinePrefab);
            newGrasshopperLineGO.name = "GrasshopperLine" + j;
            // Passing false keeps the prefab's local transform under this object.
            newGrasshopperLineGO.transform.SetParent(transform, false);

            LineRenderer newLineRenderer = newGrasshopperLineGO.GetComponent<LineRenderer>();
            newLineRenderer.sortingLayerName = "Sprites";
            newLineRenderer.startColor = m_color;
            newLineRenderer.endColor = m_color;

            List<Vector3> points = vertLists[j];
            int count = points.Count;
            newLineRenderer.positionCount = count;
            for (int i = 0; i < count; i++) {
                newLineRenderer.SetPosition(i, points[i]);
            }

            m_grasshopperLineRenderers.Add(newLineRenderer);
        }

        gameObject.SetActive(m_visible);
    }

    public void SetVisible(bool visible) {
        m_visible = visible;
        gameObject.SetActive(m_visible);
    }

    public void StartErrorFlashing() {
        m_errorFlashing = true;
    }

    public void StopErrorFlashing() {
        m_errorFlashing = false;
        m_lineRenderer.startColor = m_color;
        m_lineRenderer.endColor = m_color;
        for (int i = 0; i < m_grasshopperLineRenderers.Count; i++) {
            m_grasshopperLineRenderers[i].startColor = m_color;
            m_grasshopperLineRenderers[i].endColor = m_color;
        }
    }
}
