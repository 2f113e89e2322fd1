/*
 * Turns a two-finger pinch on small screens into a target zoom factor for a tk2d camera, and eases
 * the camera toward that target every frame unless TouchMove is resetting the zoom.
 */
using UnityEngine;
public class TouchZoom : MonoBehaviour
{
	public static bool zoomPhase;
	public static bool touchAvailable;
	[Range(0f, 5f)]
	public float maxScale = 2f;
	public float tk2dCamSpeed = 0.005f;
	public float editZoomAfter = 2f;
	// new zoom motion fix
	public static float scaleFactor = 1f;
	public tk2dCamera selectedCamera;
	public static float minScale;
	public bool initOnStart;
	public static bool firstZoom;
	public static float tempZoomFactor;

	private void Start()
	{
		minScale = selectedCamera.ZoomFactor;
		tempZoomFactor = minScale;
	}

	private void OnEnable()
	{
		touchAvailable = initOnStart;
	}

	private void Update()
	{
		if (touchAvailable)
		{
			// Because && binds before ||, this reads as portrait with height under 1024 or width
			// under 768, or landscape with height under 768 or width under 1024.
			bool isSmallScreen = 
			    (Screen.orientation == ScreenOrientation.Portrait 
			 	|| Screen.orientation == ScreenOrientation.PortraitUpsideDown
			 	|| Screen.orientation == ScreenOrientation.Portrait)
			 	&& (Screen.currentResolution.height < 1024 || Screen.currentResolution.width < 768)
			 	|| (Screen.orientation == ScreenOrientation.LandscapeLeft 
			 	|| Screen.orientation == ScreenOrientation.LandscapeRight)
			 	&& (Screen.currentResolution.height < 768 || Screen.currentResolution.width < 1024);
			if (isSmallScreen)
			{
				if (Input.touchCount == 2)
				{
					zoomPhase = true;
					Touch touchZero = Input.GetTouch(0);
					Touch touchOne = Input.GetTouch(1);
					Vector2 prevPosTouchZero = touchZero.position - touchZero.deltaPosition;
					Vector2 prevPosTouchOne = touchOne.position - touchOne.deltaPosition;
					float prevDistance = (prevPosTouchZero - prevPosTouchOne).magnitude;
					float currentDistance = (touchZero.position - touchOne.position).magnitude;
					// Spreading the fingers gives a negative delta and raises the target, for
					// example a distance going from 300 to 340 adds 40 x 0.005 = 0.2; the result
					// is then kept between the starting zoom and maxScale.
					float distanceDelta = prevDistance - currentDistance;
					tempZoomFactor -= distanceDelta * tk2dCamSpeed;
					tempZoomFactor = Mathf.Clamp(tempZoomFactor, minScale, maxScale);
				}
				else
				{
					zoomPhase = false;
				}
			}
		}
		if (tempZoomFactor != selectedCamera.ZoomFactor && TouchMove.ortographSizeReset)
		{
			if (tempZoomFactor != 0)
			{
				// Ratio of the current zoom to the target zoom, taken before this frame's easing
				// step.
				scaleFactor = selectedCamera.ZoomFactor / tempZoomFactor;
			}
			selectedCamera.ZoomFactor = Mathf.Lerp(selectedCamera.ZoomFactor, tempZoomFactor, Time.deltaTime * 10f);
		}
	}
}
