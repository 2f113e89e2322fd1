// Stand-in for the Flash movie-clip player's clip: no timeline is loaded, so every run (the
// whole clip, or from one frame label to the next) is taken as RunFrames frames long at
// FrameRate frames a second. It keeps its label, frame and playing state, advances while
// playing, loops or stops at the end of a run, and then calls the run's callback.
using System;
using UnityEngine;

public class MovieClip : MonoBehaviour
{
	public const float FrameRate = 30f;
	public const int RunFrames = 10;

	string label;
	string endLabel;
	int frame;
	bool playing;
	bool loop = true;
	Action onDone;
	float frameTime;

	/// <summary>
	/// Plays on from the frame it stands at; a finished or stopped clip loops.
	/// </summary>
	public void Play()
	{
		if (onDone == null)
			loop = true;
		playing = true;
	}

	/// <summary>
	/// Plays the whole clip once from its first frame, then calls onDone.
	/// </summary>
	public void Play(Action onDone)
	{
		Run(null, null, false, onDone);
	}

	/// <summary>
	/// Loops from the label.
	/// </summary>
	public void Play(string from)
	{
		Run(from, null, true, null);
	}

	/// <summary>
	/// Loops from one label up to the next.
	/// </summary>
	public void Play(string from, string to)
	{
		Run(from, to, true, null);
	}

	/// <summary>
	/// Plays once from one label up to the next (an empty "to" is the clip's end), then calls
	/// onDone.
	/// </summary>
	public void Play(string from, string to, Action onDone)
	{
		Run(from, to, false, onDone);
	}

	public void Pause()
	{
		playing = false;
	}

	public void GotoAndStop(int frame)
	{
		Stop(null, frame);
	}

	public void GotoAndStop(string label)
	{
		Stop(label, 0);
	}

	void Run(string from, string to, bool loop, Action onDone)
	{
		label = from;
		endLabel = string.IsNullOrEmpty(to) ? null : to;
		frame = 0;
		frameTime = 0f;
		this.loop = loop;
		this.onDone = onDone;
		playing = true;
	}

	void Stop(string label, int frame)
	{
		this.label = label;
		this.frame = frame;
		endLabel = null;
		onDone = null;
		loop = true;
		playing = false;
	}

	void Update()
	{
		if (!playing)
			return;
		frameTime += Time.deltaTime;
		float step = 1f / FrameRate;
		while (playing && frameTime >= step)
		{
			frameTime -= step;
			frame++;
			if (frame < RunFrames)
				continue;
			if (loop)
			{
				frame = 0;
				continue;
			}
			// A run played once rests on its last frame; the callback may start another.
			frame = RunFrames - 1;
			playing = false;
			Action done = onDone;
			onDone = null;
			if (done != null)
				done();
		}
	}

	public override string Describe()
	{
		string text = label != null ? "\"" + label + "\" " : "";
		if (endLabel != null)
			text += "to \"" + endLabel + "\" ";
		text += "frame " + frame;
		if (playing)
			text += loop ? ", looping" : ", playing";
		else
			text += ", stopped";
		return text;
	}
}
