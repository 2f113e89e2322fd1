/*
 * Moves the object along a parabolic arc from its current local position to a target and then
 * calls an optional callback. Throw works out a launch angle and speed from the straight distance
 * S and the apex height h, then starts FlyCoroutine. Each frame, FlyCoroutine advances its own
 * time value until the horizontal distance covered reaches S. IsFlying blocks a second throw until
 * the flight has ended.
 */
using UnityEngine;
using System.Collections;
using System;

public class Ballistics : MonoBehaviour {


	public float h = 50f; // высота купола параболы в метрах
	public float a = 27f; // угол наклона
	public float flyingAccel = 40f; // ускорение полета
	public float g = 9.81f; // гравитация

	private float S; // растояние полета по прямой
	private float alpha; // угол броска
	private float t; // внутренний таймер
	private float V0; // Вектор скорости
	private float x; // Положение point для расчетов
	private float y; // Положение point для расчетов
	private float z; // Положение point для расчетов
	private float curS;
	private float flyTime;

	private Vector2 R;
	private Vector3 startPos;
	private Vector3 curPos;
	private Vector3 destPos;

	private Action OnFlyEnded;

	public bool IsFlying { get; private set; }

	public void Throw(Vector3 destinationPos, System.Action OnFlyEndedCallback = null) {
		if (!IsFlying)
		{
			IsFlying = true;

			OnFlyEnded = OnFlyEndedCallback;

			startPos = transform.localPosition;
			destPos = destinationPos;

			// Assigning the Vector3 difference to the Vector2 R keeps only x and y, so S is the
			// distance in the XY plane and any z offset is dropped.
			R = destPos - startPos;

			S = R.magnitude;

			t = 0f;
			curS = 0f;
			curPos = new Vector3();
			float descriminant = 64*(h*h) - 4*(S+1)*(1 -S);
			// The angle is the larger root of (S+1)tan² − 8h·tan + (1−S) = 0, and V0 then comes
			// from the range formula S = V0²·sin(2·alpha)/g. For S = 1 the discriminant is 64h²,
			// so tan(alpha) = 4h, which is 200 for h = 50.
			alpha = Mathf.Atan( (8*h +Mathf.Sqrt(descriminant) )/(2*(S+1)));
			V0 = Mathf.Sqrt(S*g/Mathf.Sin(2*alpha));  
			// Поехали!!
			flyTime = 2*V0*Mathf.Sin(alpha)/g;

			StartCoroutine(FlyCoroutine());
		}
	}
		

	private IEnumerator FlyCoroutine() 
	{
		while(curS < S) {
			// flyingAccel scales how fast simulated time runs rather than adding real
			// acceleration. curS is the horizontal distance covered at time t.
			t += flyingAccel*Time.deltaTime;
			curS = V0*t*Mathf.Cos(alpha);
			if (curS >= S)
			{
				transform.localPosition = destPos;
				break;
			}

			x = curS*R.normalized.x;
			y = curS*R.normalized.y;
			z = V0*t*Mathf.Sin(alpha) - g*t*t/2;

			curPos.x = x;
			// Учет наклона площадки
			curPos.y = (0.891f)*y + 0.454f*z;

			transform.localPosition = startPos + curPos;

			yield return new WaitForEndOfFrame();
		}

		// The coroutine waits one more frame, then snaps to the target. IsFlying is cleared before
		// the callback runs, so the callback can start a new Throw.
		yield return new WaitForEndOfFrame();

		IsFlying = false;
		transform.localPosition = destPos;
		if (OnFlyEnded != null)
			OnFlyEnded();
	}

}
