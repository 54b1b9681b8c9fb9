/*
 * Drives a five-star rating widget: choosing a count lights the filled child of each star up to it
 * and unlocks the OK button, and OK raises Rated with the 1-based count.
 */
using MideRel.Extensions;
using System;
using UnityEngine;

public class StarsRating : MonoBehaviour
{
    public Transform[] Stars;
    public GameObject OKButton;
    public GameObject DisabledButton;

    private GameObject[] _filledStars;

    private int _rating = -1;

    public event Action<int> Rated;

    protected void Awake()
    {
        // Exactly five stars, each with a single filled child, are required; on failure Awake
        // stops early and leaves the filled overlays and the buttons unset.
        if (Stars.Length != 5)
        {
            Debug.LogError(string.Format("Star rating has {0} while expecting 5!", Stars.Length));
            return;
        }
        _filledStars = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            Transform star = Stars[i];
            if (star.childCount != 1)
            {
                Debug.LogError("Every star must have 1 child!");
                return;
            }
            Transform filledStar = star.GetChild(0);
            _filledStars[i] = filledStar.gameObject;
            _filledStars[i].SetActive(false);
        }

        SetOkButton(false);
    }

    public void Rate(object rating)
    {
        JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.UIClick, false, 0f, 1f);
        
        // The argument goes through Convert.ToInt32, so a boxed number or a numeric string both
        // work; for 3, _rating becomes 2, stars 0 to 2 light, and the increment below restores 3
        // for Rated.
        _rating = Convert.ToInt32(rating) - 1;
        for (int i = 0; i < 5; i++)
        {
            _filledStars[i].SetActive(i <= _rating);
        }

        _rating++;

        SetOkButton(true);
    }

    public void OK()
    {
        Rated.SafeInvoke(_rating);
    }

    public void MakeStarsModal()
    {
        for (int i = 0; i < Stars.Length; i++)
        {
            MideRel.JellyServiceLocator.InputManager.AddToModal(Stars[i].gameObject, false);
        }
    }

    private void SetOkButton(bool isEnabled)
    {
        DisabledButton.SetActive(!isEnabled);
        OKButton.SetActive(isEnabled);
    }
}
