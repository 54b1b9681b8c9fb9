/*
 * Drives the top-right menu's shield display, cash bar and buy button. Init caches the cash bar's
 * top position, a centered copy of it, the shield tweens, and this object's starting scale and
 * rotation. UpdateVisual shows or hides the shield, moves the cash bar to match, and hides the buy
 * button. Bump and Shake each play an outward tween whose one-shot completion callback plays the
 * return to the cached value.
 */
using UnityEngine;

public class TopRightMenu : JellySingleton<TopRightMenu, TopRightMenu> {
    public GameObject ShieldDisplay;
    public tk2dSprite BuyBtnBG;
    public tk2dSprite BuyBtn;
    public TopBarCash CashTextBar;

    public float CenterCashBarY;

    public Vector3 BumpScale;
    public Vector3 ShakeRotation;

    private Transform _transform;
    private Vector3 _topCashTextPos;
    private Vector3 _centerCashTextPos;
    private ScaleTween _shieldDisplayScaleTween;
    private RotateTween _shieldDisplayRotateTween;
    private Vector3 _initialScale;
    private Vector3 _initialRotation;

    public override void Init() {
        // Returns before caching anything if the GameManager singleton is not yet initialised, so
        // the other methods rely on a later Init call that gets past this check.
        if (JellySingletonHolder<GameManager, GameManager>.Instance.IsInit == false) {
            return;
        }

        _transform = transform;
        _topCashTextPos = CashTextBar.transform.localPosition;
        // The centered position copies the top position and replaces only y: a top position of (0,
        // 40, 0) with CenterCashBarY 0 gives (0, 0, 0).
        _centerCashTextPos = _topCashTextPos;
        _centerCashTextPos.y = CenterCashBarY;
        _shieldDisplayScaleTween = ShieldDisplay.GetComponent<ScaleTween>();
        _initialScale = _transform.localScale;
        _shieldDisplayRotateTween = ShieldDisplay.GetComponent<RotateTween>();
        _initialRotation = _transform.localEulerAngles;
    }

    public void SetBuyButtonActive(bool isActive) {
        BuyBtn.SetSprite(isActive ? "topmenu_cashShop_btn" : "topmenu_cashShop_btn-disabled");
        // Disabling the collider stops taps from reaching the greyed-out button.
        BuyBtn.GetComponent<Collider>().enabled = isActive;
    }

    private void HideBuyBtn() {
        BuyBtn.gameObject.SetActive(false);
        BuyBtnBG.gameObject.SetActive(false);
    }

    public void ShowBuyBtn() {
        BuyBtn.gameObject.SetActive(true);
        BuyBtnBG.gameObject.SetActive(true);
    }

    private void HideShieldDisplay() {
        ShieldDisplay.SetActive(false);
        CashTextBar.transform.localPosition = _centerCashTextPos;
    }

    private void ShowShieldDisplay() {
        ShieldDisplay.SetActive(true);
        CashTextBar.transform.localPosition = _topCashTextPos;
    }

    public void Bump() {
        _shieldDisplayScaleTween.OnTweenComplete = OnScaleTweenComplete;
        _shieldDisplayScaleTween.Play(BumpScale, 0.1f, Easing.EaseType.EaseOutQuad);
    }

    private void OnScaleTweenComplete() {
        // Clearing the callback first stops the return tween from calling this method again, which
        // would loop the bump.
        _shieldDisplayScaleTween.OnTweenComplete = null;
        _shieldDisplayScaleTween.Play(_initialScale, 0.1f, Easing.EaseType.EaseOutQuad);
    }

    public void Shake() {
        _shieldDisplayRotateTween.OnTweenComplete = OnRotateTweenComplete;
        _shieldDisplayRotateTween.Play(ShakeRotation, 0.05f, Easing.EaseType.EaseOutQuad);
    }

    private void OnRotateTweenComplete() {
        _shieldDisplayRotateTween.OnTweenComplete = null;
        _shieldDisplayRotateTween.Play(_initialRotation, 0.3f, Easing.EaseType.EaseOutBounce);
    }


    public void UpdateVisual(bool showShieldDisplay) {
        if (showShieldDisplay)
        {
            ShowShieldDisplay();
        }
        else
        {
            HideShieldDisplay();
        }

        // Every update hides the buy button, and only ShowBuyBtn brings it back.
        HideBuyBtn();
    }
}
