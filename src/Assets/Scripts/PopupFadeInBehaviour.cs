using UnityEngine;
using UnityEngine.Events;

public class PopupFadeInBehaviour : StateMachineBehaviour
{
    public UnityEvent FadeInStateExit = new UnityEvent();

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        FadeInStateExit.Invoke();
    }
}
