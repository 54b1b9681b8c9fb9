using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class AttackMenu : JellySingleton<AttackMenu, AttackMenu>, ITopMenuContentLegacy
{
    public string Title = "ATTACK";
    public PlayerAvatar Avatar;
    public TextMeshPro TargetName;
    public UnityEngine.UI.Button TargetItemPrefab;

    private readonly List<SimplePlayer> _friends = new List<SimplePlayer>();
    private readonly List<SimplePlayer> _revengeTargets = new List<SimplePlayer>();
    private SimplePlayer _randomTarget;
    private readonly List<GameObject> _targetItems = new List<GameObject>();

    public override void Init()
    {
    }

    public void ShowTarget(SimplePlayer target)
    {
        TargetName.text = target.Name;
        Avatar.Show(target, false, true, false);
    }

    /// <summary>Pins the attack's top bar, as the steal's menu does, with the targets that the player may aim at instead: the
    /// random target, the mates, and who attacked the player (revenge, by its index in the revenge list). A touch on one
    /// loads that target's island. The mates are those known now: the prelogin's list may come after the game's start.</summary>
    public IEnumerator Show()
    {
        gameObject.SetActive(true);
        UpdateFriendsList(MideRel.JellyServiceLocator.FriendsManager.Friends.ToArray(), true);
        _targetItems.ForEach(Destroy);
        _targetItems.Clear();
        AddTarget("RandomTarget", _randomTarget, -1);
        for (int i = 0; i < _friends.Count; i++)
        {
            AddTarget("FriendTarget" + (i + 1), _friends[i], -1);
        }
        for (int i = 0; i < _revengeTargets.Count; i++)
        {
            AddTarget("RevengeTarget" + (i + 1), _revengeTargets[i], i);
        }
        yield return StartCoroutine(TopMenu.Instance.Show(this, null, false, Title, true));
    }

    private void AddTarget(string itemName, SimplePlayer target, int index)
    {
        UnityEngine.UI.Button item = Instantiate(TargetItemPrefab, transform);
        item.name = itemName;
        item.GetComponent<UnityEngine.UI.Text>().text = target.Name;
        item.gameObject.SetActive(true);
        item.onClick.AddListener(() => MideRel.JellyServiceLocator.OtherPlayerIslandManager.ChooseNewTarget(target, index, true));
        _targetItems.Add(item.gameObject);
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
