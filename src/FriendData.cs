/*
 * Builds an app friend from a server contact record, copying each field only when its key is
 * present, so absent keys keep their defaults.
 */
using UnityEngine;

using Newtonsoft.Json.Linq;

public class FriendData : BaseFriendData
{
	public FriendData(JToken source)
	{
		if (source["platform_first_name"] != null)
			firstName = (string)source["platform_first_name"];
		
		if (source["platform_last_name"] != null)
			lastName = (string)source["platform_last_name"];
		
		// Only the exact string "yes" counts as online.
		if (source["online"] != null)
			isOnline = (string)source["online"] == "yes";
		
		if (source["platform_id"] != null)
			soicalID = (string)source["platform_id"];
		
		// The stored level is the server value plus one, so 4 becomes 5.
		if (source["level"] != null)
			level = (int)source["level"] + 1;
		
		if (source["summary_stars"] != null)
			sumStars = (int)source["summary_stars"];
		
		if (source["platform_avatar_info"] != null)
		{
			// Only the first avatar entry's link is used; an empty array leaves avatarUrl unset.
			JArray avatarInfo = (JArray)source["platform_avatar_info"];
			
			if (avatarInfo.Count > 0)
				avatarUrl = avatarInfo[0]["link"].ToString();
		}

		if (source["mobile"] != null)	
			mobile = (bool)source["mobile"];

		if (source["social"] != null)	
			social = (bool)source["social"];

		canSendLife = true;
	}
    
    public int level { get; private set; }
    
    public int sumStars { get; private set; }

	public bool mobile { get; private set; }

	public bool social { get; private set; }

	public bool canSendLife { get; set; }
}
