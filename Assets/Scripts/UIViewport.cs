using UnityEngine;

/// <summary>
/// A wonderful way to use Orthographic cameras in NGUI if you need the control. It attaches to a camera and forces its
/// orthographic size to match the camera's view such that the specified transform's top-left and bottom-right corners
/// match the screen's top-left and bottom-right corners.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;

    Camera mCam;

    void Start()
    {
        mCam = camera;
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // Viewport rect is normalized with the origin at bottom-left, so br.y is the bottom
            // edge. Example: tl (100,700), br (500,300) on 800x800 gives x 0.125, y 0.375, width
            // 0.5, height 0.5.
            Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x) / Screen.width,
                (tl.y - br.y) / Screen.height);
            
            // Orthographic size follows the rect's height fraction: height 0.5 with fullSize 1
            // gives 0.5.
            float size = fullSize * rect.height;

            // Only change these values if they do indeed change, this saves on performance
            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != size) mCam.orthographicSize = size;
        }
    }
}
