/*
 * Releasing a touch starts the transition to the player's own island view; touch-down does
 * nothing.
 */
using Assets.Scripts.Managers;
using UnityEngine;

public class PlayerIslandTransition : MonoBehaviour, ITouchable
{
    public void OnTouch()
    { }

    public void OnRelease()
    {
        StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView));
    }
}
