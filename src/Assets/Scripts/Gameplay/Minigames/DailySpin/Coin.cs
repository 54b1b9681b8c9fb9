/*
 * A tappable coin that asks SlotMachine to take it when a touch is released quickly enough.
 * OnTouch records the start time, and Update checks for the mouse release. If SlotMachine accepts
 * the coin, it plays the fly animation and then the insert sound; otherwise a popup is shown. When
 * the coin is not held, it spins about Y if Rotating is set.
 */
using System.Collections;
using UnityEngine;

public class Coin : MonoBehaviour, ITouchable
{
    public string AnimationName = "Coin";
    public GameObject Model;
    public float RotateSpeed = 200f;
    public float MaxTouchTime = 1f;
    public bool Rotating;

    private bool _touched;
    private float _touchTime;
    private AnimationClip _animationClip;

    void Start()
    {
        _touched = false;
    }

    void Update()
    {
        // A tap counts only if the release comes less than MaxTouchTime after OnTouch. With the
        // default of 1, touching at 3.0 and releasing at 3.6 is accepted, but releasing at 4.2 is
        // ignored. _touched is cleared either way, so each touch is handled at most once.
        if (_touched && Input.GetMouseButtonUp(0))
        {
            _touched = false;
            if (Time.time - _touchTime < MaxTouchTime)
            {
                if (SlotMachine.Instance.TryInsertCoin(this))
                {
                    StartCoroutine(InsertCoin());
                }
                else
                {
                    GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.CoinAlreadyInserted, false, 2f);
                }
            }
        }

        // Spinning pauses while the coin is held.
        if (!_touched && Rotating)
        {
            Model.transform.Rotate(0f, RotateSpeed * Time.deltaTime, 0f);
        }
    }
    public void OnTouch()
    {
        _touched = true;
        _touchTime = Time.time;
    }

    public void OnRelease()
    {

    }

    public IEnumerator InsertCoin()
    {
        Model.GetComponent<Animation>().Play(AnimationName);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.DailySlotCoinFly, false, 0f, 1f);
        // Waits the clip's full length so that the insert sound plays after the flight ends.
        yield return new WaitForSeconds(Model.GetComponent<Animation>()[AnimationName].length);

        SlotMachine.Instance.PlayInsertCoinSound();

    }

    public float GetAnimationLength()
    {
        return Model.GetComponent<Animation>().clip.length;
    }

    public void ResetState()
    {
        // Samples the clip at time 0 to put the model back in its starting pose.
        Model.GetComponent<Animation>().GetClip(AnimationName).SampleAnimation(Model, 0f);
        _touched = false;
    }
}
