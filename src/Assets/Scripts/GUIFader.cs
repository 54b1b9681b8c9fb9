using System;
using System.Collections;
using MideRel.Extensions;
using UnityEngine;

public class GUIFader : MonoBehaviour
{
    #region Public Fields

    public float ShowFadeTime = 0.3f;
    public float HideFadeTime = 0.3f;

    #endregion

    #region Private Fields

    private Renderer[] _renderers;
    private int _fadeId;

    #endregion

    #region Public Properties

    public bool IsVisible { get; private set; }

    public bool IsFading { get; private set; }

    #endregion

    #region Public Methods

    public void RefreshChildren()
    {
        _renderers = GetComponentsInChildren<Renderer>(true);
    }

    public void Show()
    {
        _fadeId++;
        IsFading = false;
        IsVisible = true;
        gameObject.SetActive(true);
        SetAlpha(1f);
    }

    public void Hide()
    {
        _fadeId++;
        IsFading = false;
        IsVisible = false;
        SetAlpha(0f);
    }

    public IEnumerator FadeIn(Action fadedIn = null)
    {
        gameObject.SetActive(true);
        IsVisible = true;
        yield return Fade(0f, 1f, ShowFadeTime);
        if (IsVisible)
        {
            fadedIn.SafeInvoke();
        }
    }

    public void FadeOut(Action fadedOut = null, bool deactivateWhenDone = false)
    {
        IsVisible = false;
        if (!gameObject.activeInHierarchy)
        {
            SetAlpha(0f);
            fadedOut.SafeInvoke();
            return;
        }

        StartCoroutine(FadeOutRoutine(fadedOut, deactivateWhenDone));
    }

    #endregion

    #region Private Methods

    private IEnumerator FadeOutRoutine(Action fadedOut, bool deactivateWhenDone)
    {
        yield return Fade(1f, 0f, HideFadeTime);
        if (IsVisible)
        {
            yield break;
        }

        if (deactivateWhenDone)
        {
            gameObject.SetActive(false);
        }

        fadedOut.SafeInvoke();
    }

    private IEnumerator Fade(float from, float to, float time)
    {
        int fadeId = ++_fadeId;
        IsFading = true;
        for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
        {
            SetAlpha(from + (to - from) * elapsed / time);
            yield return null;
            if (fadeId != _fadeId)
            {
                yield break;
            }
        }

        SetAlpha(to);
        IsFading = false;
    }

    private void SetAlpha(float alpha)
    {
        if (_renderers == null)
        {
            RefreshChildren();
        }

        foreach (Renderer childRenderer in _renderers)
        {
            if (childRenderer == null)
            {
                continue;
            }

            Color color = childRenderer.material.color;
            color.a = alpha;
            childRenderer.material.color = color;
        }
    }

    #endregion
}
