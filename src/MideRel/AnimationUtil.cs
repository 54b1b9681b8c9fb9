using System;
using System.Collections;
using MideRel.Extensions;
using UnityEngine;

namespace MideRel
{
    public static class AnimationUtil
    {
        public static IEnumerator Play(Animation animation, string clipName, bool reverse, float speed, Action onComplete)
        {
            var state = animation[clipName];
            state.speed = reverse ? -speed : speed;
            state.time = reverse ? state.length : 0f;
            animation.Play(clipName);
            while (animation.IsPlaying(clipName))
            {
                yield return null;
            }

            onComplete.SafeInvoke();
        }
    }
}
