// Replacement for UnityEngine.Gradient: colour and alpha keys blended linearly (white and opaque when new).
using System;

namespace UnityEngine
{
	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public Color Evaluate(float time)
		{
			Color color = Color.white;
			for (int i = 0; i < colorKeys.Length; i++)
			{
				if (i == 0 || time >= colorKeys[i - 1].time)
				{
					GradientColorKey from = colorKeys[Math.Max(i - 1, 0)], to = colorKeys[i];
					color = to.time > from.time ? Color.Lerp(from.color, to.color, (time - from.time) / (to.time - from.time)) : to.color;
				}
			}
			float alpha = 1f;
			for (int i = 0; i < alphaKeys.Length; i++)
			{
				if (i == 0 || time >= alphaKeys[i - 1].time)
				{
					GradientAlphaKey from = alphaKeys[Math.Max(i - 1, 0)], to = alphaKeys[i];
					alpha = to.time > from.time ? Mathf.Lerp(from.alpha, to.alpha, (time - from.time) / (to.time - from.time)) : to.alpha;
				}
			}
			color.a = alpha;
			return color;
		}
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color color, float time)
		{
			this.color = color;
			this.time = time;
		}
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}
}
