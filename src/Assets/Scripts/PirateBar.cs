using System;
using System.Collections;
using MideRel.Extensions;
using UnityEngine;

[RequireComponent(typeof(GUIFader))]
public class PirateBar : MonoBehaviour, ITouchable
{
    public event Action OnClickedPirateShop;
    public event Action OnHidPirateBar;

    public PirateSlot[] Slots;

    private GUIFader Fader
    {
        get { return GetComponent<GUIFader>(); }
    }

    public IEnumerator Show(int islandLevel)
    {
        gameObject.SetActive(true);
        int pirateAmount = IslandCashCollector.Instance.GetPirateAmount(islandLevel);
        for (int i = 0; i < Slots.Length; i++)
        {
            Slots[i].IsEnabled = i < pirateAmount;
        }

        yield return Fader.FadeIn();
    }

    public void Hide(bool instant = false)
    {
        if (instant)
        {
            Fader.Hide();
            gameObject.SetActive(false);
            OnHidPirateBar.SafeInvoke();
            return;
        }

        Fader.FadeOut(OnHidPirateBar, true);
    }

    public void OnTouch()
    {
    }

    public void OnRelease()
    {
        OnClickedPirateShop.SafeInvoke();
    }
}
