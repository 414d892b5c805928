/*
 * Pans an orthographic camera by mouse or touch drag, clamped to the level's camera bounds, and
 * sets the orthographic size from the screen aspect ratio. Initialize turns the level bounds and
 * the current viewport size into clamp limits, so it needs the level and uses whatever
 * orthographic size this object's camera has when called. LateUpdate accepts a left press only
 * when no UI control has input, no structure placement mode is active and the camera isn't locked.
 * DoDrag then moves the main camera within those limits.
 */
using UnityEngine;
using System.Globalization;

public class MainCamera : MonoBehaviour {
    public float m_mouseSpeed;
    public float m_touchSpeed;
    public float m_edgeBuffer;
    public float m_bottomOffset;

    //A size differential is needed for different aspect ratios so the screen doesn't cut off fully at certain edge cases.
    public float m_5_4_Size;
    public float m_4_3_Size;
    public float m_16_10_Size;
    public float m_16_9_Size;
    public float m_default_Size;

    public Camera m_camera;

    private bool m_dragging;
    /// <summary>
    /// Set once a press actually moves the camera and cleared on release; HasDragged exposes it.
    /// </summary>
    private bool m_dragged;
    private Vector2 m_cameraMin;
    private Vector2 m_cameraMax;

    public void Initialize() {
        Bounds cameraBounds = Level.Get().m_cameraBounds;

        //Size of camera viewport.
        float halfY = gameObject.GetComponent<Camera>().orthographicSize;
        float halfX = halfY * Screen.width / Screen.height;

        // A zero buffer is replaced so the divisions below have a nonzero divisor.
        if (m_edgeBuffer == 0) {
            m_edgeBuffer = 0.001f;
        }

        //Calculate camera min and max bounds based on camera bounds and camera viewport size.
        m_cameraMin.x = (halfX + cameraBounds.center.x - cameraBounds.extents.x) / m_edgeBuffer;
        m_cameraMin.y = (halfY + cameraBounds.center.y - cameraBounds.extents.y) / m_edgeBuffer - m_bottomOffset;

        m_cameraMax.x = (cameraBounds.center.x + cameraBounds.extents.x - halfX) * m_edgeBuffer;
        m_cameraMax.y = (cameraBounds.center.y + cameraBounds.extents.y - halfY ) * m_edgeBuffer;
    }

    void LateUpdate () {
        if (GameSystem.Get().m_levelLoaded == false) {
            return;
        }

        if (Input.GetMouseButtonDown(0) && UISystem.Get().m_currentInputControl == null && Player.Get().m_placementMode == StructurePlacementMode.none && Level.Get().m_cameraLocked == false) {
            StartDragging();
        }
        else if (Input.GetMouseButtonUp(0)) {
            StopDragging();
        }

        if (m_dragging) {
            // A touch delta takes priority; the mouse axes are read only when there are no
            // touches.
            if (Input.touches.Length > 0) {
                DoDrag(Input.touches[0].deltaPosition * m_touchSpeed);
            }
            else if (Input.GetMouseButton(0)) {
                DoDrag(new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * m_mouseSpeed);
            }
        }
    }

    private void StartDragging() {
        m_dragging = true;
    }

    private void StopDragging() {
        m_dragging = false;
        m_dragged = false;
    }

    public bool IsDragging() {
        return m_dragging;
    }

    public bool HasDragged() {
        return m_dragged;
    }

    private void DoDrag(Vector2 delta) {
        // Zero movement returns before m_dragged is set, so a still press does not count as a
        // drag.
        if (delta.x == 0 && delta.y == 0) {
            return;
        }

        m_dragged = true;

        GameObject cameraObject = Camera.main.gameObject;
        Vector3 startPos = cameraObject.transform.position;

        Vector3 endPos = new Vector3(startPos.x - delta.x, startPos.y - delta.y, startPos.z);
        endPos.x = Mathf.Clamp(endPos.x, m_cameraMin.x, m_cameraMax.x);
        endPos.y = Mathf.Clamp(endPos.y, m_cameraMin.y, m_cameraMax.y);

        cameraObject.transform.position = endPos;
    }

    public void UpdateCameraSize(){
        //Checking for certain aspect ratios and then adjusting the camera size.
        //This isn't possible to do with properties files since standalones don't use properties files.

        var aspectRatio = ((float)Screen.width/ (float)Screen.height).ToString("n2", CultureInfo.InvariantCulture); //Rounding the aspect ratio to 2 decimal places.
        if(aspectRatio == "1.25")
        {
            m_camera.orthographicSize = m_5_4_Size;
        }
        else if(aspectRatio == "1.33")
        {
            m_camera.orthographicSize = m_4_3_Size;
        }
        else if(aspectRatio == "1.60")
        {
            m_camera.orthographicSize = m_16_10_Size;
        }
        else if(aspectRatio == "1.78")
        {
            m_camera.orthographicSize = m_16_9_Size;
        }
        else
        {
            m_camera.orthographicSize = m_default_Size;
        }

    }



    public void SetDisplay(int display) {
        m_camera.targetDisplay = display;
    }
}
