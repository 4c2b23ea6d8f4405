// Stand-in for the Unity engine (script attributes): markers; RequireComponent is honoured by AddComponent.
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class SerializeField : Attribute {
}

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class HideInInspector : Attribute {
}

[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public sealed class ContextMenu : Attribute {
	public ContextMenu(string itemName) {
	}
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute {
	public System.Type m_Type0;

	/// <summary>
	/// Only a one-type constructor exists here; Unity's RequireComponent also accepts two or three
	/// required types.
	/// </summary>
	public RequireComponent(System.Type requiredComponent) {
		m_Type0 = requiredComponent;
	}
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute {
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class AddComponentMenu : Attribute {
	public AddComponentMenu(string menuName) {
	}
}

public abstract class PropertyAttribute : Attribute {
}

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class RangeAttribute : PropertyAttribute {
	public RangeAttribute(float min, float max) {
	}
}

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class MultilineAttribute : PropertyAttribute {
	public MultilineAttribute(int lines = 3) {
	}
}
