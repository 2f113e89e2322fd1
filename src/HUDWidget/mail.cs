using Newtonsoft.Json.Linq;
using PFExtensions;

namespace HUDWidget
{
	/// <summary>
	/// The mail shown in test mode: a gift from the game itself, in the server's answer format.
	/// </summary>
	public static class mail
	{
		public static JToken ResponseMail()
		{
			JObject gift = new JObject();
			gift.Add("id", "test");
			gift.Add("virality_id", ViralityLibrary.instance.items[0].id);
			gift.Add("from_user_id", "0");
			gift.Add("action", "give");
			gift.Add("creation", PFExtension.GetTimestamp());
			JObject response = new JObject();
			response.Add("data", new JArray(gift));
			JObject result = new JObject();
			result.Add("response", response);
			return result;
		}
	}
}
