using System;

public class PlatformFacebook : PlatformBase
{
	public static bool isInit = false;

	private static PlatformFacebook _instance;

	public static PlatformFacebook instance
	{
		get
		{
			if (_instance == null)
				_instance = new PlatformFacebook();
			return _instance;
		}
	}

	public void LogIn(Action successCallback, Action failCallback)
	{
		throw new NotImplementedException();
	}

	public override void GetMe()
	{
		throw new NotImplementedException();
	}

	public override string GetName()
	{
		throw new NotImplementedException();
	}

	public override string GetUserId()
	{
		throw new NotImplementedException();
	}

	public override void GetFriends()
	{
		throw new NotImplementedException();
	}

	public override void ChangeProfile()
	{
		throw new NotImplementedException();
	}
}
