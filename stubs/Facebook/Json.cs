// Stand-in for MiniJSON as the Facebook Unity SDK ships it (Facebook.MiniJSON.Json): the game names
// its namespace but calls none of its members, so it holds none.
namespace Facebook.MiniJSON
{
	public static class Json
	{
	}
}
