// The host: Unity's part and no more. It loads the first scene, runs frames and turns the player's
// commands on standard input into what the phone would give the game (see README, "Start").
using System;

public static class Program
{
	public static void Main()
	{
		// GAME_SERVER=standin: the game's server is the stand-in, started here on loopback; it keeps
		// what it holds in the data folder's server.json.
		if (Environment.GetEnvironmentVariable(TALTETRA.ServerAddress.SETTING) == "standin")
			Environment.SetEnvironmentVariable(TALTETRA.ServerAddress.SETTING,
				new GameServer(null, System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "server.json")).address);
		GameHost host = new GameHost();
		host.Start();
		string line;
		while (!host.quit && (line = Console.ReadLine()) != null)
		{
			try
			{
				Console.Write(host.Execute(line));
			}
			catch (ArgumentException e)
			{
				Console.WriteLine(e.Message);
			}
		}
		while (!host.quit)
			host.Execute("wait 1");
	}
}
