// Replacement for UnityEngine.Ray: a half-line from an origin along a unit direction.
namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			_direction = direction.normalized;
		}

		public Vector3 origin { get; set; }

		public Vector3 direction
		{
			get { return _direction; }
			set { _direction = value.normalized; }
		}
	}
}
