// Stand-in for the Unity engine's SerializeField attribute: marks a non-public field that Unity serializes.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
