// Stand-in for the MiniJSON copy bundled in the Facebook SDK (Facebook.MiniJSON.Json): hands on
// to the MiniJSON replacement in this assembly, which behaves the same.
namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return global::MiniJSON.Json.Deserialize(json);
		}
	}
}
