/*
 * A popup that fades in through GUIFader before the base Popup show runs. On close it fades out,
 * clears the modal input, closes the base popup and sets the dark background to None. Close and
 * the close event act only while the popup is open, whereas ForceClose skips that check.
 */
using System;
using System.Collections;
using MideRel;
using MideRel.Utils;
using PirateKings.GUI.Darkbackground;
using UnityEngine;

[RequireComponent(typeof(GUIFader))]
public class FadingPopup : Popup
{
    protected GUIFader _guiFader;

    protected override void Awake()
    {
        base.Awake();

        _guiFader = GetComponent<GUIFader>();
    }

    protected override bool GotCloseEvent()
    {
        // This returns true only when it actually closed the popup.
        if (IsOpen == false)
            return false;

        Close();
        return true;
    }

    public virtual IEnumerator Show(bool disableInput, float showTime = -1, Action callback = null)
    {
        // A second Show while the popup is open does nothing.
        if (IsOpen == true)
            yield break;

        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(_guiFader.FadeIn(callback));

        StartCoroutine(base.Show(disableInput, showTime));
    }

    public virtual void Close(Action callback = null)
    {
 	    if (IsOpen == false)
           return;

        ForceClose(callback);
    }

    public void ForceClose(Action callback = null)
    {
        _guiFader.FadeOut(callback, true);

        JellyServiceLocator.InputManager.ClearModal();

        base.Close();
        // The background change is started on JBMonoHelper's object instead of on this component.
        JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None));
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
