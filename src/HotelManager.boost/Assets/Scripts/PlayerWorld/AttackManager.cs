/*
 * Singleton that forwards attack actions to gameplay signals and keeps the current target and the
 * input lock for the attack flow.
 */
using PirateKings.Assets.Scripts.Framework.Signals.Attack;
using PirateKings.Input;
using MideRel;
using MideRel.Extensions;
using UnityEngine;

public class AttackManager : JellySingleton<AttackManager, AttackManager>
{
    private SimplePlayer _currentTarget;

    public SimplePlayer CurrentTarget
    {
        get { return _currentTarget; }
    }

    /// <summary>
    /// Handle from the most recent LockInput call. UnlockInput releases only this handle, and a
    /// second lock replaces it.
    /// </summary>
    private InputLockObject _inputLock;

    public bool IsTargetHasTheSameIsland;

    public bool ForcedAfterDisconnection;

    public void StartAttackSequence(SpinWheelResponse result, bool forcedAfterDisconnection)
    {
        // Only dispatches the signal; the response and the disconnection flag go to whatever
        // handles it.
        var dispatcher = JellyServiceLocator.GameplayContext.GetInstance<StartAttackSequenceSignal>();
        dispatcher.Dispatch(result, forcedAfterDisconnection);
    }

    public void AttackTarget(IslandItemType attackItem)
    {
        var attackTargetDispatcher = JellyServiceLocator.GameplayContext.GetInstance<AttackTargetSignal>();
        attackTargetDispatcher.Dispatch(attackItem);
    }

    public void LockInput(InputMode inputMode, string inputLockRequest)
    {
        _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(inputMode, name, inputLockRequest, false));
    }

    public void UnlockInput()
    {
        JellyServiceLocator.InputManager.UnlockInput(_inputLock);
    }

    public void SetNewTarget(SimplePlayer target)
    {
        // The menu is shown the target before it is stored. A null target is passed through and
        // logged as such.
        JellySingletonHolder<AttackMenu, AttackMenu>.Instance.ShowTarget(target);
        
        _currentTarget = target;

        TraceLogSetNewTarget(target);
    }

    public override void Init()
    {
    }

    private static void TraceLogSetNewTarget(SimplePlayer target)
    {
        if (target != null)
        {
            // Writes the target's id, name and type to the Main trace log.
            JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Change target: FBID: {0},     Name: {1},    Type: {2}", target.FBID, target.Name,target.PlayerType), "Main");
        }
        else
        {
            JellyServiceLocator.TraceLogManager.WriteEntry(string.Format("Change target: NULL target!"), "Main");
        }
    }
}
