/*
 * Runs queued actions one at a time: each action must call ChainComplete to start the next, and
 * after the last one the queue is cleared, the counter reset and the optional callback run.
 */
using System;
using System.Collections.Generic;

public class CallChain
{
	private int completeChains;

	private Action completeCallback;

	private List<Action> list = new List<Action>();

	public CallChain(Action completeCallback = null)
	{
		this.completeCallback = completeCallback;
	}

	public void AddChain(Action action)
	{
		list.Add(action);
	}

	public void Start()
	{
		StartNextChain();
	}

	public void ChainComplete()
	{
		completeChains++;
		StartNextChain();
	}

	private void StartNextChain()
	{
		// With an empty list, Start goes straight to the reset and the callback.
		if (list.Count > completeChains)
		{
			list[completeChains]();
			return;
		}
		list.Clear();
		completeChains = 0;
		if (completeCallback != null)
		{
			completeCallback();
		}
	}
}
