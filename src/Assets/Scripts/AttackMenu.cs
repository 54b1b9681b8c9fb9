using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class AttackMenu : JellySingleton<AttackMenu, AttackMenu>, ITopMenuContentLegacy
{
    public PlayerAvatar Avatar;
    public TextMeshPro TargetName;

    private readonly List<SimplePlayer> _friends = new List<SimplePlayer>();
    private readonly List<SimplePlayer> _revengeTargets = new List<SimplePlayer>();
    private SimplePlayer _randomTarget;

    public override void Init()
    {
    }

    public void ShowTarget(SimplePlayer target)
    {
        TargetName.text = target.Name;
        Avatar.Show(target, false, true, false);
    }

    public void UpdateFriendsList(SimplePlayer[] friends, bool resetList)
    {
        if (resetList)
        {
            _friends.Clear();
        }

        _friends.AddRange(friends);
    }

    public void UpdateRevengeList(SimplePlayer randomTarget, SimplePlayer[] revengeList)
    {
        _randomTarget = randomTarget;
        _revengeTargets.Clear();
        if (revengeList != null)
        {
            _revengeTargets.AddRange(revengeList);
        }
    }

    public void Reset()
    {
        Avatar.gameObject.SetActive(true);
        TargetName.gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
