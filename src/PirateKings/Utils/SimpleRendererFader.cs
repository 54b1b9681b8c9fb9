using System.Collections;
using UnityEngine;

namespace PirateKings.Utils
{
    public class SimpleRendererFader : MonoBehaviour
    {
        [SerializeField] private Renderer[] _renderers;
        [SerializeField] private float _fadeTime = 0.5f;

        public void FadeIn()
        {
            StopAllCoroutines();
            StartCoroutine(Fade(1f));
            OnFadeIn();
        }

        public void FadeOut()
        {
            StopAllCoroutines();
            StartCoroutine(Fade(0f));
            OnFadeOut();
        }

        protected virtual void OnFadeIn()
        {
        }

        protected virtual void OnFadeOut()
        {
        }

        private IEnumerator Fade(float targetAlpha)
        {
            float startAlpha = 1f - targetAlpha;
            for (float time = 0f; time <= _fadeTime; time += Time.deltaTime)
            {
                SetAlpha(Mathf.Lerp(startAlpha, targetAlpha, time / _fadeTime));
                yield return null;
            }

            SetAlpha(targetAlpha);
        }

        private void SetAlpha(float alpha)
        {
            foreach (Renderer fadedRenderer in _renderers)
            {
                Color color = fadedRenderer.material.color;
                color.a = alpha;
                fadedRenderer.material.color = color;
            }
        }
    }
}
