// Stand-in for the Firebase Analytics SDK: an event parameter.
namespace Firebase.Analytics
{
	public class Parameter
	{
		public Parameter(string parameterName, string parameterValue)
		{
			Name = parameterName;
			Value = parameterValue;
		}

		internal string Name { get; }

		internal string Value { get; }
	}
}
