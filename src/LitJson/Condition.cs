/*
 * Five internal condition states that distinguish arrays, objects, properties and plain values.
 */
namespace LitJson
{
	internal enum Condition
	{
	    InArray,
	    InObject,
	    NotAProperty,
	    Property,
	    Value
	}
}
