// Stand-in for UnityEngine.ExecuteInEditMode: lets a behaviour run in the editor too.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
