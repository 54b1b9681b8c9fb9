using MideRel;
using UnityEngine;

public class GameMidLoad : MonoBehaviour
{
	[SerializeField]
	private Preloader _preloader;

	[SerializeField]
	private GameObject _loginControlButtons;

	public static bool DidConnectToFacebook { get; private set; }

	public static CKMClient CkmClient { get; private set; }

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		CkmClient = JellyServiceLocator.CkmClient;
		DidConnectToFacebook = SaveManager.IsConnectedToFacebook;
		_loginControlButtons.SetActive(false);
	}

	public void ShowLoginControlButtons()
	{
		_preloader.SetLoadingBarVisibility(false);
		_loginControlButtons.SetActive(true);
	}

	public void ClickedFB()
	{
		_loginControlButtons.SetActive(false);
		DidConnectToFacebook = true;
		SaveManager.IsConnectedToFacebook = true;
		_preloader.ConnectToFacebook();
	}

	public void ClickedPlay()
	{
		_loginControlButtons.SetActive(false);
		DidConnectToFacebook = false;
		SaveManager.IsConnectedToFacebook = false;
		_preloader.ContinueLoading();
	}

	public void UpdateClientClicked()
	{
		ExternalLinkManager.OpenAppInStore();
	}

	public void ReadMorePressed()
	{
		ExternalLinkManager.OpenGameCenterHelp();
	}

	public void CanceledGameCenter()
	{
		SaveManager.IsConnectedToGameCenter = false;
		ShowLoginControlButtons();
	}

	/// <summary>The game is ready: the loading screen goes, the game's input takes the player's touches and the popups that
	/// waited for the game show.</summary>
	public void Show()
	{
		PirateKings.Input.ILegacyInputManager input = JellyServiceLocator.InputManager;
		input.UnlockInput(input.LockInput(new PirateKings.Input.InputLockRequest(PirateKings.Input.InputMode.All, name, "Game shown")));
		Destroy(gameObject);
		JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowQueuedPopups();
	}
}
