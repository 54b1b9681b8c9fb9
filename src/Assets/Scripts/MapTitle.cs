using System;
using MideRel.Extensions;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GUIFader))]
public class MapTitle : MonoBehaviour
{
    public Text Label;

    private GUIFader Fader
    {
        get { return GetComponent<GUIFader>(); }
    }

    public void ChangeText(string text, bool isAnimated, Action changed = null)
    {
        if (!isAnimated)
        {
            Label.text = text;
            changed.SafeInvoke();
            return;
        }

        Fader.FadeOut(() =>
        {
            Label.text = text;
            StartCoroutine(Fader.FadeIn(changed));
        });
    }

    public void ResetTransparency()
    {
        Fader.Show();
    }
}
