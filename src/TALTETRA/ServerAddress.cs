using System;

namespace TALTETRA
{
	/// <summary>
	/// The GAME_SERVER setting (an address such as http://127.0.0.1:8080) points the server addresses
	/// the code names at that host instead; unset, they stay as they are.
	/// </summary>
	public class ServerAddress
	{
		public const string SETTING = "GAME_SERVER";

		public static string Of(string url)
		{
			string server = Environment.GetEnvironmentVariable(SETTING);
			if (string.IsNullOrEmpty(server))
				return url;
			return server.TrimEnd('/') + url.Substring(new Uri(url).GetLeftPart(UriPartial.Authority).Length);
		}
	}
}
