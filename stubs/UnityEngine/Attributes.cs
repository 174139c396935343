// Stand-in for UnityEngine's script attributes (SerializeField, Multiline, RequireComponent, ExecuteInEditMode, PropertyAttribute) (engine stand-in).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }

	public sealed class MultilineAttribute : PropertyAttribute
	{
		public MultilineAttribute() { }
		/// <summary>
		/// The line count is dropped here, whereas Unity's attribute keeps it in a lines field, 3
		/// when none is given.
		/// </summary>
		public MultilineAttribute(int lines) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type[] mTypes;

		public RequireComponent(Type requiredComponent) { mTypes = new[] { requiredComponent }; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { mTypes = new[] { requiredComponent, requiredComponent2 }; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { mTypes = new[] { requiredComponent, requiredComponent2, requiredComponent3 }; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
