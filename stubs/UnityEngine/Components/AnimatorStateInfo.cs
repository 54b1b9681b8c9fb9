// Stand-in for the Unity engine: AnimatorStateInfo, what an Animator tells of its current state.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly string _name;

		internal AnimatorStateInfo(string name, float length)
		{
			_name = name;
			this.length = length;
		}

		public float length { get; }

		public bool IsName(string name)
		{
			return _name == name;
		}
	}
}
