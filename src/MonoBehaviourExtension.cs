using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtension
{
	/// <summary>
	/// Calls the callback after the delay in seconds, on the behaviour's coroutines.
	/// </summary>
	public static void Invoke(this MonoBehaviour behaviour, float delay, Action callback)
	{
		behaviour.StartCoroutine(InvokeCoroutine(delay, callback));
	}

	private static IEnumerator InvokeCoroutine(float delay, Action callback)
	{
		yield return new WaitForSeconds(delay);
		callback();
	}
}
