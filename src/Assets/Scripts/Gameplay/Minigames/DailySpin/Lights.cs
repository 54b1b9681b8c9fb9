/*
 * Animates a light strip by moving the material's main texture offset on a timer, using the
 * texture as a grid of frames. The X offset picks a column in LightChangeStep units, and Y picks a
 * row in steps of about one sixth. Animate stops any running pattern and starts a looping
 * coroutine. AutoStart starts DefaultType whenever the object is enabled.
 */
using UnityEngine;
using System.Collections;

public class Lights : MonoBehaviour
{
    public enum AnimationType
    {
        WalkingAnts2,
        WalkingAnts3,
        WalkingAnts3Rev,
        Blink
    }

    /// <summary>
    /// With 0.25, the columns sit at X offsets 0, 0.25, 0.5 and 0.75. Blink uses TurnedOffStep and
    /// TurnedOnStep to choose between them.
    /// </summary>
    public float LightChangeStep = 0.25f;
    public int TurnedOffStep = 0;
    public int TurnedOnStep = 1;
    public int OffOnStep = 2;
    public int OffOffStep = 3;
    public bool AutoStart = false;
    public AnimationType DefaultType = AnimationType.WalkingAnts2;

    public float WalkingAntsDelay = 0.5f;
    public float BlinkDelay = 0.3f;

    private Material _material;
    /// <summary>
    /// Animate sets this before it starts AnimateWalkingAnts3, which reads it once when the
    /// coroutine starts.
    /// </summary>
    private bool _revAnimation = false;

    void Awake()
    {
        _material = GetComponent<Renderer>().material;
    }

    void OnEnable()
    {
        if (AutoStart)
        {
            Animate(DefaultType);
        }
    }

    public void Animate(AnimationType type)
    {
        // Before Awake has cached the material, the call returns without starting anything.
        if (_material == null)
        {
            return;
        }
        // Stops the previous loop so that only one pattern drives the offset at a time.
        StopAllCoroutines();
        switch (type)
        {
            case AnimationType.WalkingAnts2:
                StartCoroutine(AnimateWalkingAnts2());
                break;
            case AnimationType.WalkingAnts3:
                _revAnimation = false;
                StartCoroutine(AnimateWalkingAnts3());
                break;
            case AnimationType.WalkingAnts3Rev:
                _revAnimation = true;
                StartCoroutine(AnimateWalkingAnts3());
                break;
            case AnimationType.Blink:
                StartCoroutine(AnimateBlink());
                break;
        }
    }

    private IEnumerator AnimateBlink()
    {
        while (true)
        {
            PlayTurnedOff();
            yield return new WaitForSeconds(BlinkDelay);
            PlayTurnedOn();
            yield return new WaitForSeconds(BlinkDelay);
        }
    }

    private IEnumerator AnimateWalkingAnts2()
    {
        while (true)
        {
            // Alternates rows 0 and 1 at column 2, which is X 0.5 by default.
            PlayOffOn(0);
            yield return new WaitForSeconds(WalkingAntsDelay);
            PlayOffOn(1);
            yield return new WaitForSeconds(WalkingAntsDelay);
        }
    }

    private IEnumerator AnimateWalkingAnts3()
    {
        // Forward, the rows are 2, 3 and 4, giving Y offsets of about 0.333, 0.5 and 0.667.
        // Reversed, the rows are 2, 1 and 0, giving about 0.333, 0.167 and 0.
        int dir = 1;

        if (_revAnimation)
        {
            dir = -1;
        }

        while (true)
        {
            PlayOffOffOn(0 * dir + 2);
            yield return new WaitForSeconds(WalkingAntsDelay);
            PlayOffOffOn(1 * dir + 2);
            yield return new WaitForSeconds(WalkingAntsDelay);
            PlayOffOffOn(2 * dir + 2);
            yield return new WaitForSeconds(WalkingAntsDelay);
        }
    }

    private void PlayTurnedOff()
    {
        _material.SetTextureOffset("_MainTex", new Vector2(TurnedOffStep * LightChangeStep, 0));
    }

    private void PlayTurnedOn()
    {
        _material.SetTextureOffset("_MainTex", new Vector2(TurnedOnStep * LightChangeStep, 0));
    }

    private void PlayOffOn(int change)
    {
        // The column is fixed at 2*LightChangeStep, and change picks the row.
        _material.SetTextureOffset("_MainTex", new Vector2(2f * LightChangeStep, change * 0.166666f));
    }

    private void PlayOffOffOn(int change)
    {
        // The column is fixed at 3*LightChangeStep, which is 0.75 by default.
        _material.SetTextureOffset("_MainTex", new Vector2(3f * LightChangeStep, change * 0.166666f));
    }
}
