using System.Collections;
using System.Collections.Generic;
using MideRel.Extensions;
using PirateKings.Assets.Scripts.GUI.Popups;
using UnityEngine;

public class ActionPopupManager : MonoBehaviour, IActionPopupManager
{
    [SerializeField]
    private ButtonActionPopup _attackPopup;

    [SerializeField]
    private ButtonActionPopup _stealPopup;

    [SerializeField]
    private IconActionPopup _attackedByPopup;

    [SerializeField]
    private IconActionPopup _stolenByPopup;

    [SerializeField]
    private RvStealPopup _rvStealPopup;

    [SerializeField]
    private FriendRequestSentPopup _friendRequestSentPopup;

    private readonly Queue<BaseActionPopupData> _queue = new Queue<BaseActionPopupData>();

    private BaseActionPopupData _current;
    private AbstractActionPopup _currentPopup;
    private Coroutine _autoHideCoroutine;

    public void Show(BaseActionPopupData data)
    {
        _queue.Enqueue(data);

        if (_current == null)
        {
            ShowNext();
        }
    }

    public void Hide()
    {
        if (_current == null)
        {
            return;
        }

        if (_autoHideCoroutine != null)
        {
            StopCoroutine(_autoHideCoroutine);
            _autoHideCoroutine = null;
        }

        _currentPopup.Hide();
        var callback = _current.CallbackAction;
        _current = null;
        callback.SafeInvoke();
        if (_current == null)
        {
            ShowNext();
        }
    }

    private void ShowNext()
    {
        if (_queue.Count == 0)
        {
            return;
        }

        _current = _queue.Dequeue();
        _currentPopup = GetPopup(_current.Type);
        _autoHideCoroutine = StartCoroutine(ShowAndAutoHide(_current));
    }

    private IEnumerator ShowAndAutoHide(BaseActionPopupData data)
    {
        if (data.DelayTime > 0)
        {
            yield return new WaitForSeconds(data.DelayTime);
        }

        _currentPopup.Show(GetMessage(data));
        ShowResult(data);

        if (data.AutoHideTimeout > 0)
        {
            yield return new WaitForSeconds(data.AutoHideTimeout);
            _autoHideCoroutine = null;
            Hide();
        }
    }

    private AbstractActionPopup GetPopup(ActionQueueType type)
    {
        switch (type)
        {
            case ActionQueueType.Attack:
                return _attackPopup;
            case ActionQueueType.Steal:
                return _stealPopup;
            case ActionQueueType.AttackedBy:
                return _attackedByPopup;
            case ActionQueueType.StolenBy:
                return _stolenByPopup;
            case ActionQueueType.RvSteal:
                return _rvStealPopup;
            default:
                return _friendRequestSentPopup;
        }
    }

    private void ShowResult(BaseActionPopupData data)
    {
        var attackDonePopup = _currentPopup as AttackDoneActionPopup;
        var attackData = data as AttackActionPopupData;
        if (attackDonePopup != null && attackData != null)
        {
            attackDonePopup.SetAttackData(attackData.Player.Name, GetAttackResult(attackData), (int)attackData.CashAmount);
        }

        var iconPopup = _currentPopup as IconActionPopup;
        var attackedByData = data as AttackedByActionPopupData;
        if (iconPopup != null && attackedByData != null)
        {
            AttackResult result = attackedByData.AttackNewsData.Result;
            iconPopup.SetIcon(result == AttackResult.Shield ? IconActionPopup.ActionPopupIconType.Shiled
                : result == AttackResult.DestroyedItem ? IconActionPopup.ActionPopupIconType.Skull : IconActionPopup.ActionPopupIconType.Cannon);
        }
    }

    private static string GetAttackResult(AttackActionPopupData data)
    {
        if (data.IsBlocked)
        {
            return PirateKingStrings.ActionPopup.AttackBlocked;
        }
        return string.Format(data.IsDestroyed ? PirateKingStrings.ActionPopup.AttackDestroyedFormat : PirateKingStrings.ActionPopup.AttackDamagedFormat, data.AttackedItem);
    }

    private static string GetMessage(BaseActionPopupData data)
    {
        string playerName = data.Player != null ? data.Player.Name : string.Empty;
        return data.CashAmount > 0 ? string.Format("{0} {1:N0}", playerName, data.CashAmount) : playerName;
    }
}
