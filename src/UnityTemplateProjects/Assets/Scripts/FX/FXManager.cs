/*
 * Singleton front for scene effects that forwards calls to the finish-island effect, the avatar
 * bought sequence and the chest trigger controller. StartAvatarBoughtSequence stores the sequence
 * data, precomputes whether a duplicate completes the collection and starts the reveal. When the
 * reveal finishes, a new-avatar popup appears for a new avatar. Otherwise a duplicate popup
 * appears, and once that popup is destroyed, a new-avatar popup follows if the stored flag says
 * the duplicate's credits completed the set. The start call writes the sequence data and flag that
 * these later callbacks read.
 */
using MideRel;
using MideRel.Extensions;

using PirateKings.Framework;
using PirateKings.Framework.DataTypes;
using PirateKings.Assets.Game.MyPirateAvatar.AnimationSequences;
using PirateKings.FX;

using UnityEngine;

public class FXManager : JellySingleton<FXManager, FXManager>
{
    [SerializeField]
    private AvatarBoughtSequence _avatarBoughtSequence;
    [SerializeField]
    private ChestsTriggerController _chestsTriggerController;

    /// <summary>
    /// Data of the most recent sequence, read by the reveal and popup-destroyed callbacks after
    /// StartAvatarBoughtSequence returns.
    /// </summary>
    private PirateAvatarReceiveSequenceData _avatarSequenceData;
    /// <summary>
    /// True when this duplicate's credits reach the total while the player did not already have all
    /// pirates.
    /// </summary>
    private bool _loadNewavatarAfterDuplicate;

    public override void Init()
    {
    }

    public void ShowFinishIslandFx()
    {
        // Start coroutine for fx
        StartCoroutine(FinishIslandFxObject.Instance.Show());
    }

    public void StartAvatarBoughtSequence(PirateAvatarReceiveSequenceData sequenceData)
    {
        _avatarSequenceData = sequenceData;
        // Removing the handler before adding it keeps exactly one subscription however many times
        // a sequence is started.
        _avatarBoughtSequence.RevealedAnimFinished -= AvatarBoughtSequenceOnRevealedAnimFinished;
        _avatarBoughtSequence.RevealedAnimFinished += AvatarBoughtSequenceOnRevealedAnimFinished;

        // Example: total 10, current 8, added 2 gives 10 <= 10, so true; with HasAllPirates
        // already true the flag below stays false.
        var gotAllPiratesAfterDuplicate = sequenceData.TotalPirateCredits <= sequenceData.PirateCreditsAmount +
                                                                              sequenceData.CreditAdded;
        _loadNewavatarAfterDuplicate = gotAllPiratesAfterDuplicate && !sequenceData.HasAllPirates;
        _avatarBoughtSequence.Appear(sequenceData);
    }

    public void StartAvatarBoughtSequenceSetReadyToOpenChest(Sprite standPose, Texture2D flagTexture)
    {
        _avatarBoughtSequence.SetReadyToOpen(standPose, flagTexture);
    }

    public void SaveAvatarTextureForClaim(Sprite standPose, Texture2D flagTexture)
    {
        _avatarBoughtSequence.SaveAvatarForClaim(standPose, flagTexture);
    }

    public void SetAvatarTextureForClaim()
    {
        _avatarBoughtSequence.SetAvatarForClaim();
    }

    public void CancelAvatarBoughtSequence()
    {
        _avatarBoughtSequence.CancelSequence();
    }

    private void AvatarBoughtSequenceOnRevealedAnimFinished()
    {
        if (_avatarSequenceData.IsNew)
        {
            GUIManager.Instance.ShowNewAvatarPopup(_avatarSequenceData);
        }
        else
        {
            GUIManager.Instance.ShowDuplicateAvatarPopup(_avatarSequenceData);
            // This subscription is removed only by the handler, and only when a
            // DuplicateAvatarPopup is destroyed.
            JellyServiceLocator.GameplayEventBus.PopupDestoryed += LoadNewAvatarPopupOnDuplicatePopupDestory;
        }
    }

    public void LoadNewAvatarPopupOnDuplicatePopupDestory(System.Type typeOfPopup)
    {
        // Destroy events for every other popup type are ignored and leave the subscription in
        // place.
        if (!System.Object.ReferenceEquals(typeOfPopup, typeof(DuplicateAvatarPopup)))
        {
            return;
        }

        // Unsubscribed before the flag check, so the follow-up decision is made once per duplicate
        // popup.
        JellyServiceLocator.GameplayEventBus.PopupDestoryed -= LoadNewAvatarPopupOnDuplicatePopupDestory;

        if (!_loadNewavatarAfterDuplicate)
        {
            return;
        }

        GUIManager.Instance.ShowNewAvatarPopup(_avatarSequenceData);
    }

    public void EndAvatarBoughtSequence()
    {
        _avatarBoughtSequence.Hide();
    }

    public void HideDuplicate()
    {
        _avatarBoughtSequence.HideForDuplicate();
    }

    public void RewardRecivedHandler(ChestsTriggerController.ChestPrizeType prizeType)
    {
        _chestsTriggerController.RewardRecivedHandler(prizeType);
    }

    public void BackgroundClickedHandler()
    {
        _chestsTriggerController.TriggerOpenOnClick();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _avatarBoughtSequence.RevealedAnimFinished -= AvatarBoughtSequenceOnRevealedAnimFinished;
    }
}
