/*
 * Base for button controllers whose colliders a window can switch on or off together.
 */
using UnityEngine;

public abstract class SocialFriendsButtonsBaseController : MonoBehaviour 
{
	public abstract void SetButtonsCollidersEnabled(bool value);
}
