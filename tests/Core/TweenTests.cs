using System.Collections.Generic;
using Easing;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Core
{
	public class TweenTests
	{
		[Fact]
		public void AValueTweenEasesToItsEndValueAndCallsBackOnce()
		{
			var tween = Engine.Activate(Engine.Build("Tween", null, typeof(ValueToTween))).GetComponent<ValueToTween>();
			var values = new List<float>();
			int completions = 0;
			tween.OnValueChanged = values.Add;
			tween.OnTweenComplete = () => completions++;
			tween.Play(10f, 20f, 0.3f, EaseType.EaseIn);
			Assert.True(Engine.RunUntil(() => tween.IsFinished, 5f));
			Engine.Run(0.1f);
			Assert.Equal(20f, values[values.Count - 1]);
			Assert.Equal(1, completions);
			Assert.True(values[values.Count / 2] < 15f);
			Object.Destroy(tween.gameObject);
		}
	}
}
