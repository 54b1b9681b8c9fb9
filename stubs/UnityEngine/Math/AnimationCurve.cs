// Replacement for UnityEngine.AnimationCurve: keys joined by Hermite segments, clamped outside the first and last key.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve()
		{
			keys = new Keyframe[0];
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0)
			{
				return 0f;
			}
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe from = keys[i - 1], to = keys[i];
				if (time <= to.time)
				{
					float span = to.time - from.time;
					float s = (time - from.time) / span, s2 = s * s, s3 = s2 * s;
					return (2f * s3 - 3f * s2 + 1f) * from.value + (s3 - 2f * s2 + s) * span * from.outTangent
						+ (3f * s2 - 2f * s3) * to.value + (s3 - s2) * span * to.inTangent;
				}
			}
			return keys[keys.Length - 1].value;
		}
	}
}
