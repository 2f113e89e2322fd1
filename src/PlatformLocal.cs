using System;

public class PlatformLocal : PlatformBase
{
	private static PlatformLocal _instance;

	public static PlatformLocal instance
	{
		get
		{
			if (_instance == null)
				_instance = new PlatformLocal();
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
