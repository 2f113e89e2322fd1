/*
 * Pans a tk2d camera horizontally with one-finger drags, keeps its x within limits, and brings it
 * back to its start x and default zoom on a double tap or a ZoomOut call. It shares static state
 * with TouchZoom: TouchZoom applies its target zoom only while ortographSizeReset is true. This
 * class clears that flag to ease the zoom back to default in Update, then sets the flag again and
 * syncs TouchZoom.tempZoomFactor once default is reached. The camera is held in static fields, so
 * ResetCam and ZoomOut depend on Start having run.
 */
using UnityEngine;

public class TouchMove : MonoBehaviour
{
	public static bool movePhase = false;
	public static bool touchAvailable = false;
	public float moveSpeed = 1f;
	// reset cam position
	private const float doubleTapSpeedReg = 0.25f;
	private static float timeBetweenDoubleTap = 0f;
	private static float timePrevTap = 0f;
	private static float timeCurrentTap = 0f;
	public static GameObject CamGO;
	public static tk2dCamera tk2dCam;
	private Vector3 defaultCamPos;
	public static Vector3 startPos = Vector3.zero;
	public static bool ortographSizeReset = true;
	public static float defaultCamSize;
	public float smoothCamSize = 20;
	public bool lerpZoom = true;
        private static bool firstTapDone = false;
        private Vector3 limCamPos;
	public bool debugMode = true;
	private Vector3 touchVelocity = Vector3.zero;

	private void Start()
	{
		CamGO = GameObject.Find("tk2dCamera");
		tk2dCam = CamGO.GetComponent<tk2dCamera>();
		defaultCamSize = tk2dCam.ZoomFactor;
		startPos = CamGO.transform.position;
	}

	private void Update()
	{
		if (touchAvailable)
		{
			if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved
			    && !TouchZoom.zoomPhase)
			{
				movePhase = true;
				Vector2 delta = Input.GetTouch(0).deltaPosition;
				// Moves this object's own transform; a drag is ignored while TouchZoom reports a
				// pinch, and the step is scaled by frame time, zoom factor and moveSpeed.
				transform.Translate(-delta.x * Time.deltaTime * tk2dCam.ZoomFactor * moveSpeed, 0f, 0f);
			}
			else if(Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended){
				movePhase = false;
			}
			//POUCH THE SCRREN FOR FAST RETURN
			if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				// Every end of a single touch counts as a tap for the double-tap check.
				ResetCam();
			}
		}
		//FIXING CAM POSITION
		float leftLimitCamPos = tk2dCam.resolution.x;
		// Camera x is clamped to a range that runs from resolution.x to the start x mirrored about
		// it, for example resolution.x 1024 and start x 1500 give 1024 to 1976.
		float rightLimitCamPos = startPos.x + Mathf.Abs(startPos.x - tk2dCam.resolution.x);
		limCamPos = CamGO.transform.position;
		limCamPos.x = Mathf.Clamp(CamGO.transform.position.x, leftLimitCamPos, rightLimitCamPos);	
		CamGO.transform.position = limCamPos;	
		//CHANGE CAM SIZE
		float maxLimZoom = defaultCamSize;
		if (!ortographSizeReset && tk2dCam.ZoomFactor != maxLimZoom)
		{
			if (!lerpZoom)
			{
				tk2dCam.ZoomFactor = defaultCamSize;
				TouchZoom.tempZoomFactor = tk2dCam.ZoomFactor;
				ortographSizeReset = true;
			}
			else
			{
				// Eases toward the default zoom each frame and snaps to it once within 0.085 above
				// it; a zoom below the default snaps at once.
				tk2dCam.ZoomFactor = Mathf.Lerp(tk2dCam.ZoomFactor, defaultCamSize, Time.deltaTime * smoothCamSize);
				if (tk2dCam.ZoomFactor < defaultCamSize + 0.085f)
				{
					tk2dCam.ZoomFactor = defaultCamSize;
					TouchZoom.tempZoomFactor = tk2dCam.ZoomFactor;
					ortographSizeReset = true;
				}
			}
		}
	}

	public static void ResetCam()
	{
		// firstTapDone flips on every call, so taps take turns writing timePrevTap and
		// timeCurrentTap, and the gap is made absolute because either time may be the later one.
		// For example, taps at 10.0 and 10.2 give 0.2, which is under 0.25 and resets; a third tap
		// at 12.0 overwrites timePrevTap and gives 1.8.
		if (!firstTapDone)
		{
			timePrevTap = Time.time;
		}
		else
		{
			timeCurrentTap = Time.time;
		}
		if (timePrevTap != 0 && timeCurrentTap != 0)
		{
			timeBetweenDoubleTap = timeCurrentTap - timePrevTap;
			timeBetweenDoubleTap = Mathf.Abs(timeBetweenDoubleTap);
			if (timeBetweenDoubleTap < doubleTapSpeedReg)
			{
				if (tk2dCam.ZoomFactor != defaultCamSize)
				{
					Debug.Log("Return to default scale");
					ResetCamPos();
					// The target zoom is pinned to the current zoom and the flag is cleared, which
					// starts the zoom-back in Update while TouchZoom holds off.
					TouchZoom.tempZoomFactor = tk2dCam.ZoomFactor;
					ortographSizeReset = false;
				}
			}
		}
		firstTapDone = !firstTapDone;
	}

	public static void ZoomOut()
	{
		if (tk2dCam.ZoomFactor != defaultCamSize)
		{
			Debug.Log("Return to default scale");
			ResetCamPos();
			TouchZoom.tempZoomFactor = tk2dCam.ZoomFactor;
			ortographSizeReset = false;
		}
	}

	private static void ResetCamPos()
	{
		Vector3 tempVector  = CamGO.transform.position;
		tempVector.x = startPos.x;
		CamGO.transform.position = tempVector;
	}

	private void OnGUI()
	{
		if (debugMode)
		{
			GUI.TextArea(new Rect(100, 200, 50, 50), defaultCamSize.ToString());
			GUI.TextArea(new Rect(200, 200, 50, 50), tk2dCam.ZoomFactor.ToString());
			GUI.TextArea(new Rect(300, 200, 50, 50), timeBetweenDoubleTap.ToString());
		}
	}
}
