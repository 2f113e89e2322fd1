/*
 * Drives the game one typed command at a time. Start resets the engine, instantiates the first
 * scene prefab and runs one frame. Execute splits a line into a command word and its argument,
 * turns it into input the game reads (NGUI messages, touches, keys, orientation, pause), then
 * steps one frame so the game sees it. quit mirrors Engine.quitRequested.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Runs the game as the Unity player would and takes the player's commands, one a line.
/// </summary>
public class GameHost
{
	public bool quit { get { return Engine.quitRequested; } }

	/// <summary>
	/// Loads the first scene and runs its first frame.
	/// </summary>
	public void Start()
	{
		Engine.Reset();
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("FirstScene"));
		Engine.Step();
	}

	/// <summary>
	/// Carries out one command; what it prints comes back.
	/// </summary>
	public string Execute(string line)
	{
		// A null separator array splits on whitespace, so a blank line yields no words and returns
		// without running a frame.
		string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		// Keeps inner spaces, so "click Play Button" targets "Play Button".
		string rest = line.Trim().Substring(words[0].Length).Trim();
		switch (words[0])
		{
			case "click":
				// Press, release and click are all sent before a single frame step.
				Send(rest, "OnPress", true);
				Send(rest, "OnPress", false);
				Send(rest, "OnClick", null);
				break;
			case "press":
				Send(rest, "OnPress", true);
				break;
			case "release":
				Send(rest, "OnPress", false);
				break;
			case "touch":
				Input.SetTouches(new Touch { position = Point(words, 1), phase = TouchPhase.Began });
				// Began is seen in its own frame; the Step after the switch delivers Ended.
				Engine.Step();
				Input.SetTouches(new Touch { position = Point(words, 1), phase = TouchPhase.Ended });
				break;
			case "drag":
				Drag(Point(words, 1), Point(words, 3));
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
				break;
			case "rotate":
				Screen.deviceOrientation = (ScreenOrientation)Enum.Parse(typeof(ScreenOrientation), rest, true);
				break;
			case "pause":
				Engine.SendToAll("OnApplicationPause", true);
				break;
			case "resume":
				Engine.SendToAll("OnApplicationPause", false);
				break;
			case "wait":
				// Returns early, skipping the extra frame step that other commands take.
				Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
				return "";
			case "screen":
				return Engine.Picture();
			case "quit":
				Application.Quit();
				return "";
			default:
				throw new ArgumentException("Commands: click|press|release <object>, touch x y, drag x1 y1 x2 y2, key <name>, rotate <orientation>, pause, resume, wait <seconds>, screen, quit");
		}
		Engine.Step();
		return "";
	}

	/// <summary>
	/// Sends a message as NGUI's camera sends it to the object under the finger.
	/// </summary>
	private void Send(string name, string message, object value)
	{
		// GameObject.Find only finds active objects.
		GameObject target = GameObject.Find(name);
		if (target == null)
			throw new ArgumentException("No active object " + name);
		target.SendMessage(message, value);
	}

	private void Drag(Vector2 from, Vector2 to)
	{
		const int steps = 10;
		// From (0,0) to (100,50) gives a step of (10,5): Moved touches at (10,5) through (100,50),
		// one per frame, then Ended at the target point.
		Vector2 step = (to - from) / steps;
		Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
		for (int i = 1; i <= steps; i++)
		{
			Engine.Step();
			Input.SetTouches(new Touch { position = from + step * i, deltaPosition = step, phase = TouchPhase.Moved });
		}
		Engine.Step();
		Input.SetTouches(new Touch { position = to, phase = TouchPhase.Ended });
	}

	private Vector2 Point(string[] words, int index)
	{
		// Invariant culture makes "1.5" parse the same in any locale.
		return new Vector2(float.Parse(words[index], CultureInfo.InvariantCulture), float.Parse(words[index + 1], CultureInfo.InvariantCulture));
	}
}
