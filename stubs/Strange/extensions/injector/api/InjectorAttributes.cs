// Replacement for StrangeIoC: the injection attributes, in the global namespace where the project's files find them.
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class InjectAttribute : Attribute
{
	public InjectAttribute()
	{
	}

	public InjectAttribute(object name)
	{
		this.name = name;
	}

	public object name { get; }
}

[AttributeUsage(AttributeTargets.Constructor)]
public class ConstructAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Method)]
public class PostConstructAttribute : Attribute
{
}
