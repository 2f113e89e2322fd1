using System.IO;
using UnityEngine;

/// <summary>
/// Reads the player's files under the persistent data path.
/// </summary>
public class FileManager
{
	public static string GetPersistentDataPath()
	{
		return Application.persistentDataPath;
	}

	public static bool GetFileExists(string path)
	{
		return File.Exists(path);
	}

	public static string GetFileContents(string path)
	{
		return File.ReadAllText(path);
	}
}
