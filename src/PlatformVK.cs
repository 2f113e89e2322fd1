using System;

public class PlatformVK : PlatformBase
{
	private static PlatformVK _instance;

	public static PlatformVK instance
	{
		get
		{
			if (_instance == null)
				_instance = new PlatformVK();
			return _instance;
		}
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
