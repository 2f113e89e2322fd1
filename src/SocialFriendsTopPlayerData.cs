/// <summary>
/// Holds one row of a friends top or fading panel: name, score, you-or-friend label text, avatar
/// url, user id and mobile flag, all set only by the constructor. Places counts from Gold as 0, so
/// GetPlaces can advance through ranks with ++.
/// </summary>
public struct SocialFriendsTopPlayerData
{
    public enum Places
    {
        Gold,
        Silver,
        Bronze
    };
    
    public SocialFriendsTopPlayerData(string name, int score, string youOrFriendText, string avatarURL, string userID, bool isUserMobile)
        : this()
    {
       	this.name = name;
        this.score = score;
        this.youOrFriendText = youOrFriendText;
        this.avatarURL = avatarURL;
		this.userID = userID;
        this.isUserMobile = isUserMobile;
    }
    
    public string name { get; private set; }
    public int score { get; private set; }
    public string youOrFriendText { get; private set; }
    public string avatarURL { get; private set; }
	public string userID { get; private set; }
    public bool isUserMobile { get; private set; }
}
