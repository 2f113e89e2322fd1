/*
 * Builds a friend entry either from a Facebook invitable-friend record or by hand through Create.
 */
using UnityEngine;

using Newtonsoft.Json.Linq;

public class SocialFriendData : BaseFriendData
{	
	public SocialFriendData(JToken source)			//non app friends, from facebook or vk
	{
		// A null record leaves every field at its default.
		if(source == null)
			return;
		
		firstName = (string)source["first_name"];
		lastName = (string)source["last_name"];
		avatarUrl = (string)source["picture"]["data"]["url"];
		soicalID = (string)source["id"];
		// Any devices key, even an empty one, marks the friend as having mobile.
		hasMobile = source["devices"] != null;
	}

	public void Create(string firstName, string lastName = "", string socialID = "1", string avatar = "https://pp.vk.me/c315819/v315819900/456b/319syhMlGHw.jpg", bool hasMobile = true)
	{
		this.firstName = firstName;
		this.lastName = lastName;
		isOnline = true; 
		avatarUrl = avatar;
		soicalID = socialID;
		this.hasMobile = hasMobile;
	}

	public bool hasMobile	{ get; private set; }
}
