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
	public readonly string menuItem;

	public ContextMenu(string itemName) {
		menuItem = itemName;
	}
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute {
	public System.Type m_Type0;
	public System.Type m_Type1;
	public System.Type m_Type2;

	public RequireComponent(System.Type requiredComponent) {
		m_Type0 = requiredComponent;
	}

	public RequireComponent(System.Type requiredComponent, System.Type requiredComponent2) : this(requiredComponent) {
		m_Type1 = requiredComponent2;
	}

	public RequireComponent(System.Type requiredComponent, System.Type requiredComponent2, System.Type requiredComponent3) : this(requiredComponent, requiredComponent2) {
		m_Type2 = requiredComponent3;
	}
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute {
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class AddComponentMenu : Attribute {
	public readonly string componentMenu;

	public AddComponentMenu(string menuName) {
		componentMenu = menuName;
	}
}

public abstract class PropertyAttribute : Attribute {
}

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class RangeAttribute : PropertyAttribute {
	public readonly float min;
	public readonly float max;

	public RangeAttribute(float min, float max) {
		this.min = min;
		this.max = max;
	}
}

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public sealed class MultilineAttribute : PropertyAttribute {
	public readonly int lines;

	public MultilineAttribute(int lines = 3) {
		this.lines = lines;
	}
}
