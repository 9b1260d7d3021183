// Stand-in for the Unity engine: the script attributes (component menu, required components, serialization).
using System;

namespace UnityEngine
{
	/// <summary>Places the script in the editor's component menu; there is no editor here.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	/// <summary>The script also runs in the editor; there is no editor here, so it has no effect.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	/// <summary>Hides a field from the inspector; it is still serialized.</summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class HideInInspector : Attribute
	{
	}

	/// <summary>Serializes a private field, so Instantiate copies it.</summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class SerializeField : Attribute
	{
	}

	/// <summary>Adding a component of the marked type first adds each type named here that is missing.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
			m_Type2 = requiredComponent3;
		}
	}
}
