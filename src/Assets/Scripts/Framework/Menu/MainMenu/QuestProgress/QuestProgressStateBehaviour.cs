/*
 * When its state is entered, it copies IsQuestCompleted into the animator's IsQuestCompleted bool
 * parameter so transitions can branch on it. It then raises QuestProgressAnimationStarted.
 */
using System;
using MideRel.Extensions;
using UnityEngine;

public class QuestProgressStateBehaviour : StateMachineBehaviour
{
    private const string QUEST_COMPLETED_ANIMATOR_PARAM = "IsQuestCompleted";
    public bool IsQuestCompleted { get; set; }
    public event Action QuestProgressAnimationStarted;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(QUEST_COMPLETED_ANIMATOR_PARAM, IsQuestCompleted);
        QuestProgressAnimationStarted.SafeInvoke();
    }
}
