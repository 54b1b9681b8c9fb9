/*
 * Runs the finish-island treasure chest: ShowChest displays it, OpenChest then plays the chest
 * sequence, and FinishTreasureSequence runs the closing steps through chained coroutines.
 * OpenChest runs on touch release or after the AutoOpenChest timer, and it locks input. The
 * closing steps play the spin animation, refresh the spin bar, wait for any queued wheel switch,
 * restore the menus and hide the chest. They then unlock input, may show a rating popup, and
 * resolve the caller's promise. The input lock taken in OpenChest is held in a field until the
 * last coroutine releases it.
 */
using System.Collections;
using MideRel;
using PirateKings;
using PirateKings.Input;
using RSG;
using UnityEngine;

[RequireComponent(typeof (BoxCollider))]
public class FinishIslandTreasure : JellySingleton<FinishIslandTreasure, FinishIslandTreasure>, ITouchable
{
	public GameObject ChestContainer;
	public float AutoOpenTime = 2f;
	public SpinAnimation SpinAnimation;
	public ParticleSystem DisappearFx;
	public float SpinSoundDelay;
	[HideInInspector]
	public bool IsPlaying;
	private InputLockObject _inputLock;

	public override void Init()
	{
		// The chest and spin animation stay hidden until ShowChest and OpenChest turn them on.
		SpinAnimation.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	public void OnTouch()
	{
	}

	public void OnRelease()
	{
		OpenChest();
	}

	public void OpenChest()
	{
		// A touch release may open the chest before the AutoOpenChest timer fires, so the pending
		// invoke is cancelled to keep it from opening twice.
		CancelInvoke("OpenChest");
		SpinAnimation.gameObject.SetActive(true);
		// This drops the modal target set by AutoOpenChest before all input is locked.
		JellyServiceLocator.InputManager.ClearModal();
		_inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "Open chest finish island"));
		TreasureChestSequence.Instance.Sequence.Play();
		Invoke("PlaySoundEffect", 2f);
	}

	private void PlaySoundEffect()
	{
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ShopItemBuiltStar);
	}

	public void FinishTreasureSequence(Promise<FinishIslandResponse> promise, FinishIslandResponse response)
	{
		StartCoroutine(FinishSequenceEnumerator(promise, response));
	}

	private IEnumerator FinishSequenceEnumerator(Promise<FinishIslandResponse> promise, FinishIslandResponse response)
	{
		StartCoroutine(SpinAnimation.Play());

		// sync the sound of the animation winning spins
		yield return new WaitForSeconds(SpinSoundDelay);
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.WheelWinSpins);
		// The two waits together equal the animation length. For example, with a length of 3 and a
		// delay of 1, the coroutine waits 1 second and then 2.
		yield return new WaitForSeconds(SpinAnimation.GetAnimationLength() - SpinSoundDelay);

		// Update the spin bar
		var ckmClient = JellyServiceLocator.CkmClient;
		// The local spin count is replaced with the value from the client's latest player image.
		GameManager.Instance.Spins = ckmClient.LatestPlayerImage.Spins;
		SpinBar.Instance.UpdateSpinsBarVisual(GameManager.Instance.Spins);
		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.SpinBarFill);

		yield return new WaitForSeconds(1.5f);

		FinishSequenceEnumeratorPostWheelSwitch(promise, response);
	}

	private void FinishSequenceEnumeratorPostWheelSwitch(Promise<FinishIslandResponse> promise, FinishIslandResponse response)
	{
		StartCoroutine(FinishSequenceEnumeratorPostWheelSwitchCoro(promise, response));
	}

	private IEnumerator FinishSequenceEnumeratorPostWheelSwitchCoro(Promise<FinishIslandResponse> promise, FinishIslandResponse response)
	{
		if (JellySingletonHolder<IWheel, Wheel>.Instance.HasQueuedWheelSwitch)
		{
			var doneWheelSwitch = false;
			var switchAnimationPromise = JellySingletonHolder<IWheel, Wheel>.Instance.PlayQueuedWheelSwitchAnimation();
			// The flag is set however the switch animation ends, and the loop checks it once per
			// frame until then.
			switchAnimationPromise.WhenAnyResult(() => { doneWheelSwitch = true; });
			while (!doneWheelSwitch)
			{
				yield return null;
			}
		}

		// The side menu is shown only when no islands tutorial was started.
		var needToStartMyIslandsTutorial = CompletedIslandsTutorial.Instance.TryStartingIslandsTutorial();
		if (!needToStartMyIslandsTutorial)
		{
			GUIManager.Instance.ShowSideMenu();
		}
		GUIManager.Instance.ShowTopRightMenu();
		IslandManager.Instance.PlayerIsland.ResetFlagPosition();

		DisappearFx.Play(true);
		yield return new WaitForSeconds(0.3f);

		ChestContainer.SetActive(false);

		// Stopping the sequence and rewinding it to zero makes the next run start from the
		// beginning.
		TreasureChestSequence.Instance.Sequence.Stop();
		TreasureChestSequence.Instance.Sequence.RunningTime = 0;

		yield return new WaitForSeconds(0.5f);

		JellyServiceLocator.InputManager.UnlockInput(_inputLock);

		var rateUsPopupLevel = LoginResponseContainer.LoginResponse.Variables.rate_us_popup_level;
		var completedIslandUnlockLevel = IslandCashCollector.Instance.LockLevel;
		// The popup needs the island level to equal rate_us_popup_level and that level not to be
		// one above LockLevel. For example, a popup level of 3 with LockLevel 2 shows no popup,
		// while LockLevel 5 with island level 3 shows it.
		var shouldShowRatingPopupBySecondParameter = rateUsPopupLevel != (completedIslandUnlockLevel + 1);
		var shouldShowRatingPopup = shouldShowRatingPopupBySecondParameter &&
				IslandManager.Instance.PlayerIsland.CurrentLevel == rateUsPopupLevel;
		if (shouldShowRatingPopup)
		{
			GUIManager.Instance.ShowMessagePopup(MessagePopup.PopupType.Rating, false, PopupTrigger.Island2Reached);
		}
		else
		{
			GUIManager.Instance.ShowNavigationButtons(false);
		}

		// No yield follows, so the remaining steps still finish in this same step.
		gameObject.SetActive(false);

		IsPlaying = false;

		// Report that everything is fully done
		var ckmClient = JellyServiceLocator.CkmClient;
		JellyServiceLocator.GameplayEventBus.ReportWheelSwitchAnimationCompletelyEnd(ckmClient.LatestPlayerIslandImage.Level);

		// The promise resolves last, after input is unlocked and the completion event is reported.
		promise.Resolve(response);
	}

	public void ShowChest()
	{
		gameObject.SetActive(true);
		ChestContainer.SetActive(true);
		TreasureChestSequence.Instance.Sequence.Stop();
		TreasureChestSequence.Instance.Sequence.RunningTime = 0;
	}

	public void AutoOpenChest()
	{
		Invoke("OpenChest", AutoOpenTime);
		// While the timer runs, input is modal to this chest until OpenChest clears it.
		JellyServiceLocator.InputManager.SetModal(gameObject);
	}
}
