/*
 * Displays a purchase offer when the player is out of cash. Awake starts the popup in an
 * error-only layout. InternalShow returns false and shows a store error when the shop isn't
 * initialised. Otherwise it locks input to UGUI, switches to the offer layout, and fills in the
 * price and amount. Close releases the lock that InternalShow took.
 */
namespace PirateKings.GUI.Side_Menu.MessagePopups
{
  using PirateKings.Input;


  using UnityEngine;

  using MideRel;

  using TMPro;

  using UI = UnityEngine.UI;


  public class OutOfCashMessagePopup : AbstractMessagePopup
  {
    #region Constants

    /// <summary>
    /// The formatted price comes first, then the currency code, e.g. "4.99" and "USD" give "4.99
    /// USD".
    /// </summary>
    private const string PRICE_BUTTON_FORMAT = "{0} {1}";
    private const string AMOUNT_TEXT = "+{0}";

    #endregion

    [SerializeField]
    private GameObject _icon;
    [SerializeField]
    private GameObject _beams;
    [SerializeField]
    private UI.Text _errorText;
    [SerializeField]
    private TextMeshProUGUI _amount;
    [SerializeField]
    private UI.Text _buttonText;

    public AnalyticsPopupData _analyticsPopupData;

    private InputLockObject _popupInputLock;

    [SerializeField]
    private float _beamRotationSpeed = 5.0f;

    #region MonoBehaviour

    protected override void Awake()
    {
      base.Awake();

      // This default layout stays visible whenever InternalShow fails its shop check.
      _errorText.gameObject.SetActive(true);
      _beams.SetActive(false);
      _amount.gameObject.SetActive(false);
      _icon.SetActive(false);

      _analyticsPopupData = new AnalyticsPopupData(MessagePopup.PopupType.OutOfCash, PopupTrigger.None, -1, string.Empty,
                                                   AnalyticsManager.ExtraData.Empty);
    }

    #endregion

    #region AbstractMessagePopup

    protected override bool InternalShow(params object[] param)
    {
      if (!ShopManager.Instance.IsInit)
      {
        _errorText.text = PirateKingStrings.SimpleTextPopup.ConnectToStoreError;
        return false;
      }

      // The lock allows only UGUI input while the popup is up and is held until Close unlocks it.
      _popupInputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.UGuiOnly,
                                                                                        name,
                                                                                        "show out of cash popup",
                                                                                        false));

      _beams.SetActive(true);
      _errorText.gameObject.SetActive(false);
      _icon.SetActive(true);
      _amount.gameObject.SetActive(true);

      string id = ShopManager.Instance.OutOfCashProduct.ID;
      string price = ShopManager.Instance.GetFormattedPrice(id);
      string code = ShopManager.Instance.GetCurrencyCode(id);
      _buttonText.text = string.Format(PRICE_BUTTON_FORMAT, price, code);
      // "N0" drops decimals and adds group separators, so 25000 becomes "+25,000" in an English
      // culture.
      string amount = ShopManager.Instance.OutOfCashAmount.ToString("N0");
      _amount.text = string.Format(AMOUNT_TEXT, amount);

      return true;
    }

    #endregion

    protected void Update()
    {
      if (_beams.activeSelf)
      {
        // Scaling by deltaTime makes the speed degrees per second, so the default 5 turns the
        // beams 5 degrees each second at any frame rate.
        _beams.transform.Rotate(0f, 0f, _beamRotationSpeed * Time.deltaTime);
      }
    }

    public override void CloseClicked()
    {
      JellyServiceLocator.GameplayEventBus.ReportPopupClosedClicked();

      Close(AnalyticsManager.ExtraData.PopupClosed, _analyticsPopupData);
    }

    public override void Close()
    {
      base.Close();

      JellyServiceLocator.InputManager.UnlockInput(_popupInputLock);
    }
  }
}
