using UnityEngine;

/// <summary>
/// Viewport camera is used to "trick" pixel-perfect rendering of 2D Tools creating a pixel-perfect camera.
/// This can be used to rendering such things as in-game item icons and other 3D-over-2D crafting effects without breaking pixel-perfect look of the games.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate()
	{
		if (topLeft != null && bottomRight != null)
		{
			if (topLeft.gameObject.activeInHierarchy)
			{
				// Screen points come back in pixels with y growing upward, so the top-left point
				// has the larger y.
				Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
				Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

				// Converts to the normalized viewport rect Camera.rect expects. Example: on a
				// 1000x500 screen with tl (200,400) and br (600,100), the rect is x 0.2, y 0.2, w
				// 0.4, h 0.6.
				Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height, (br.x - tl.x)
					/ Screen.width, (tl.y - br.y) / Screen.height);
				// Scaling by the rect height keeps world units per screen pixel equal to a
				// full-screen camera of size fullSize; with h 0.6 and fullSize 1 the size is 0.6.
				float size = fullSize * rect.height;

				if (rect != mCam.rect) mCam.rect = rect;
				if (mCam.orthographicSize != size) mCam.orthographicSize = size;
				mCam.enabled = true;
			} 
			else 
			{
				// Only topLeft's activity is checked; if either transform is null the camera is
				// left as it is.
				mCam.enabled = false;
			}
		}
	}
}
