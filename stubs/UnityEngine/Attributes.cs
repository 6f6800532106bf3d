// Stand-in for the engine (UnityEngine): the attributes scripts put on their classes and fields.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {
	}

	// AddComponent adds the required components first, as in the engine.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal Type m_Type0;

		public RequireComponent(Type requiredComponent) {
			m_Type0 = requiredComponent;
		}
	}

	public sealed class ExecuteInEditMode : Attribute {
	}
}
