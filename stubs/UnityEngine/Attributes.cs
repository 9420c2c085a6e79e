// Stand-in for Unity's inspector attributes.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.All)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class TooltipAttribute : PropertyAttribute
	{
		/// <summary>
		/// The tooltip text is dropped in this stub, unlike Unity, which keeps it in the
		/// attribute's tooltip field.
		/// </summary>
		public TooltipAttribute(string tooltip) { }
	}
}
