/*
 * Animator state behaviour. When its state is exited, it raises QuestProgressAnimationEnded and
 * then, if ClaimedQuestReward is set, opens the quests menu.
 */
using System;
using MideRel.Extensions;
using UnityEngine;

public class QuestProgressEndStateBehaviour : StateMachineBehaviour
{
    public bool ClaimedQuestReward { get; set; }
    public event Action QuestProgressAnimationEnded;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        QuestProgressAnimationEnded.SafeInvoke();

        if (ClaimedQuestReward)
        {
            MideRel.JellyServiceLocator.MainMenuInterface.OpenQuestsMenu();
        }
    }
}
