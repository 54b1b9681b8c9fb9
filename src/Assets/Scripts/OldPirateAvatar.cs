using System.Collections;
using UnityEngine;

[RequireComponent(typeof(GUIFader))]
[RequireComponent(typeof(MoveTween))]
public class OldPirateAvatar : MonoBehaviour
{
    public Vector3 EdgePosition;
    public Vector3 TargetPosition;
    public float WalkTime = 1.5f;

    private GUIFader Fader
    {
        get { return GetComponent<GUIFader>(); }
    }

    private MoveTween MoveTween
    {
        get { return GetComponent<MoveTween>(); }
    }

    public IEnumerator Show()
    {
        TeleportToEdge();
        yield return Fader.FadeIn(MoveToTarget);
    }

    public void Hide()
    {
        StopMoving();
        Fader.FadeOut(null, true);
    }

    public void InstantHide()
    {
        StopMoving();
        Fader.Hide();
        gameObject.SetActive(false);
    }

    public void StopMoving()
    {
        MoveTween.Stop();
    }

    public void TeleportToEdge()
    {
        StopMoving();
        transform.localPosition = EdgePosition;
    }

    public void MoveToTarget()
    {
        MoveTween.Play(TargetPosition, WalkTime, Easing.EaseType.Linear);
    }
}
