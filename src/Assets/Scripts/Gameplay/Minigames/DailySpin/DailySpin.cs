/*
 * A singleton for the daily-spin scene. On Start it picks which part of the paytable texture to
 * show, depending on whether the player is logged in to Facebook. AnimateVisibility plays the show
 * animation for either direction, toggles the dust particles and, when showing, asks the tutorial
 * for its close animation.
 */
using UnityEngine;
using MideRel;
using System.Collections.Generic;

public class DailySpin : JellySingleton<DailySpin, DailySpin>
{
    public ParticleSystem DustParticles;
    public Renderer Paytable;
    public List<GameObject> ShipInteriorFiller;

    /// <summary>
    /// An offset of 0.5 along U selects the other half of the paytable texture.
    /// </summary>
    public readonly Vector2 FacebookOffset = new Vector2(0.5f, 0f);

    void Start()
    {
        // Until GameManager is initialised, the material keeps its existing offset.
        if (!GameManager.Instance.IsInit) return;

        //set paytable offset
        Paytable.material.SetTextureOffset("_MainTex", JellyServiceLocator.PirateKingsFacebook.IsLoggedIn ? FacebookOffset : Vector2.zero);
    }

    public void AnimateVisibility(bool isVisible)
    {
        StartCoroutine(AnimationUtil.Play(GetComponent<Animation>(), "ShowDaily", !isVisible, 1f, null));
        SetDustVisibility(isVisible);

        if (isVisible) TutorialManager.Instance.ShowCloseDailyAnimation();
    }

    public void SetDustVisibility(bool isVisible)
    {
        // The object is activated before Play, and Play(true) also starts any child particle
        // systems.
        DustParticles.gameObject.SetActive(isVisible);
        if (isVisible)
            DustParticles.Play(true);
    }

    public void OpenPaytable()
    {
        GUIManager.Instance.OpenPaytable();
    }

    public override void Init()
    {

    }
}
