// Stand-in for MiniJSON's Json (the MiniJSON gist): hands on to System.Text.Json.
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType());
		}
	}
}
