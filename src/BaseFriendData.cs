/*
 * Plain holder for one friend: first and last name, online flag, avatarUrl and soicalID, all
 * settable.
 */
using UnityEngine;

public class BaseFriendData {

	public BaseFriendData() {
		
	}

	public string firstName{
		get; set;
	}

	public string lastName{
		get; set;
	}

	public bool isOnline{
		get; set;
	}

	public string avatarUrl{
		get; set;
	}

	public string soicalID{
		get; set;
	}
}
