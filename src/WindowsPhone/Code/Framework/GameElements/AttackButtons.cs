/*
 * Shows the five attack target buttons over the island being attacked. AttackButtons.Init must run
 * first: it initializes the five UIButtons, sets them to zero scale and attaches an AttackButton
 * to each, storing them in Buttons. SetAttackButtonsVisibility then runs each button's Show
 * coroutine one after another. Show deactivates a button outright when its island item is empty or
 * destroyed; otherwise it places the button above the item, nudges it clear of other active
 * buttons and tweens its scale. A click passes the item type name to AttackManager.
 */
using System;
using System.Collections;

using MideRel;
using UnityEngine;

[RequireComponent(typeof (ScaleTween))]
public class AttackButton : MonoBehaviour
{
    public IslandItemType Type;
    public tk2dSprite Sprite;

    /// <summary>
    /// Z is saved in Awake so repositioning from GUI points does not change the button's depth.
    /// </summary>
    private float _originalZ;
    private ScaleTween _scaleTween;
    private bool _isVisible;

    private void Awake()
    {
        _originalZ = transform.position.z;
        _scaleTween = GetComponent<ScaleTween>();
        // The completion callback deactivates the object only after a hide tween, so the shrink
        // plays before the button disappears.
        _scaleTween.OnTweenComplete = OnTweenComplete;
    }

    private void OnTweenComplete()
    {
        if (!_isVisible)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// isVisible true grows the button and false shrinks it; an empty or destroyed item skips both
    /// and deactivates the button at once.
    /// </summary>
    public IEnumerator Show(bool isVisible)
    {
        _isVisible = isVisible;

        ItemContainer item = JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIsland[Type];
        if (item.CurrentState == ItemContainerBase.ItemState.Empty || item.CurrentState == ItemContainerBase.ItemState.Destroyed)
        {
            gameObject.SetActive(false);
            yield break;
        }

		// The sound plays for both showing and hiding, and the object is activated even when
		// hiding so the shrink tween can run.
		JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.StealNumberPop, false, UnityEngine.Random.Range(0.8f, 1.2f), 1f);
		gameObject.SetActive(true);

        if (isVisible)
        {
            var bounds = Sprite.GetBounds();
            var spriteWidth = bounds.size.x;
            var extent = bounds.extents.x;

            // Converts the item's world midpoint to GUI space and raises it by half the sprite
            // width, placing the button just above the item.
            var targetPos = CameraManager.WorldPointToGUIPoint(item.MidPoint);
            targetPos.y += extent;
            transform.position = targetPos;

            // While this button is closer than one sprite width to any other active button, it
            // steps along the item's up vector. Buttons are shown in array order, so earlier ones
            // keep their place and later ones move. Example: with width 40 and a neighbour 10
            // away, it keeps stepping until the distance reaches 40.
            foreach (AttackButton button in JellySingletonHolder<AttackButtons, AttackButtons>.Instance.Buttons)
            {
                if (button.Type == Type || !button.gameObject.activeSelf)
                    continue;

                while (Vector2.Distance(transform.localPosition, button.transform.localPosition) < spriteWidth)
                {
                    transform.localPosition += item.transform.up;
                }
            }

            // Restores the original depth, since the steps along the up vector may have changed z.
            transform.SetPositionZ(_originalZ);
        }

		_scaleTween.Play(isVisible ? Vector3.one : Vector3.zero);

		// Each Show waits 0.15 seconds, so SetAttackButtonsVisibility staggers the five buttons.
		yield return new WaitForSeconds(0.15f);
	}
}

public class AttackButtons : JellySingleton<AttackButtons, AttackButtons>
{
    public UIButton AnimalAttackButton;
    public UIButton BuildingAttackButton;
    public UIButton NatureAttackButton;
    public UIButton ShipAttackButton;
    public UIButton TreasureAttackButton;

    [SerializeField]
    private ScaleInOut _noItemsTextLabel;

    /// <summary>
    /// Fixed at five slots, which Init fills in the order animals, building, nature, ships,
    /// artifacts; before Init every slot is null.
    /// </summary>
    public readonly AttackButton[] Buttons = new AttackButton[5];

    public void AttackClicked(string targetItem)
    {
        // targetItem must be an IslandItemType name; Enum.Parse throws ArgumentException for any
        // other string.
        var type = (IslandItemType) Enum.Parse(typeof (IslandItemType), targetItem);
        JellySingletonHolder<AttackManager, AttackManager>.Instance.AttackTarget(type);
    }

    public override void Init()
    {
        NatureAttackButton.Initialize();
        BuildingAttackButton.Initialize();
        TreasureAttackButton.Initialize();
        AnimalAttackButton.Initialize();
        ShipAttackButton.Initialize();

        // All five start at zero scale, so the first show tween grows them from nothing.
        NatureAttackButton.transform.localScale = ShipAttackButton.transform.localScale =
            AnimalAttackButton.transform.localScale = TreasureAttackButton.transform.localScale =
                BuildingAttackButton.transform.localScale = Vector3.zero;

        // Because AttackButton has RequireComponent, Unity also adds a ScaleTween to the object if
        // it has none.
        AttackButton button = AnimalAttackButton.gameObject.AddComponent<AttackButton>();
        button.Type = IslandItemType.Animals;
        button.Sprite = button.GetComponent<tk2dSprite>();
        Buttons[0] = button;

        button = BuildingAttackButton.gameObject.AddComponent<AttackButton>();
        button.Type = IslandItemType.Building;
        button.Sprite = button.GetComponent<tk2dSprite>();
        Buttons[1] = button;

        button = NatureAttackButton.gameObject.AddComponent<AttackButton>();
        button.Type = IslandItemType.Nature;
        button.Sprite = button.GetComponent<tk2dSprite>();
        Buttons[2] = button;

        button = ShipAttackButton.gameObject.AddComponent<AttackButton>();
        button.Type = IslandItemType.Ships;
        button.Sprite = button.GetComponent<tk2dSprite>();
        Buttons[3] = button;

        button = TreasureAttackButton.gameObject.AddComponent<AttackButton>();
        button.Type = IslandItemType.Artifacts;
        button.Sprite = button.GetComponent<tk2dSprite>();
        Buttons[4] = button;
    }

    public IEnumerator SetAttackButtonsVisibility(bool isVisible)
    {
        // The no-items label shows only when the buttons are being shown and the attack island has
        // no items.
        _noItemsTextLabel.IsDisplayed = isVisible && !JellySingletonHolder<IslandManager, IslandManager>.Instance.AttackIsland.HasItems;

        // Each button's Show finishes before the next starts, so the order of Buttons sets both
        // the order they appear and which buttons the overlap check has to move.
        foreach (var button in Buttons)
            yield return StartCoroutine(button.Show(isVisible));
    }
}
