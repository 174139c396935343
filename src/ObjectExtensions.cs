/*
 * Builds one string from an object's public readable instance properties, each formatted as name
 * and value, null values shown as "null".
 */
using System.Reflection;
using System.Linq;



public static class ObjectExtensions
{
	public static string ToStringProperties<T>
		(
			this T obj,
			string Separator = ",",
			string Format = "{0}={1}"
		)
	{
		return string.Join(Separator,
			obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(x => x.CanRead)
				.Select(x => string.Format(Format, x.Name, x.GetValue(obj, null) ?? "null"))
				.ToArray());
	}
}
