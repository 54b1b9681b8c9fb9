// Stand-in for UnityEngine.HideInInspector: keeps a serialized field out of the inspector.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}
}
