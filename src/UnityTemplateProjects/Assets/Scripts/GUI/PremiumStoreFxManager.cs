/*
 * Plays premium store purchase effects. Two coroutines run a cash effect (sun plus chest) and a
 * spin effect (sun plus bottle), each waiting for its animation's Length before hiding the
 * objects. Both coroutines share IsPlaying, so a call made while either runs ends at once without
 * playing. The special-offer path instantiates a prefab under a canvas, subscribes to its
 * controller's events and re-raises them as this class's events. On the controller's End, it calls
 * the stored callback, raises SpecialOfferAnimationEnd, unsubscribes and destroys the controller.
 */
using PirateKings.Framework.Controllers.Store;

using MideRel.Extensions;

using System.Collections;
using System.Collections.Generic;
using PirateKings.FX;
using PirateKings.Framework.DataTypes.Store;

using UnityEngine;

public class PremiumStoreFxManager : MonoBehaviour, IPremiumStoreFxManager
{
    public event System.Action SpecialOfferAnimationStart;
    public event System.Action SpecialOfferChestOpen;
    public event System.Action SpecialOfferAnimationEnd;

    [SerializeField]
    private PremiumStoreAnimation _bottle;
    [SerializeField]
    private CashAnimation _chest;
    [SerializeField]
    private PremiumStoreAnimation _sun;
    [SerializeField]
    private Canvas _specialOfferAnimationsCanvas;
    [SerializeField]
    private GameObject _specialOfferBundleAnimationPrefab;

    /// <summary>
    /// Callback for the latest special offer; each call to PlaySpecialOfferAnimation overwrites it.
    /// </summary>
    private System.Action _specialOfferAnimationEndCallback;
    /// <summary>
    /// Only the most recently created controller is tracked; unsubscribing and destroying act on
    /// this one.
    /// </summary>
    private BundlePurchasedAnimationController _lastCreatedController;

    public bool IsPlaying { get; private set; }

    private void Start()
    {
        // Activating the three objects lets each PremiumStoreAnimation run its own Start, which
        // computes Length and then deactivates it again.
        _bottle.gameObject.SetActive(true);
        _chest.gameObject.SetActive(true);
        _sun.gameObject.SetActive(true);
    }

    public IEnumerator PlayCashAnimation()
    {
        if (IsPlaying)
        {
            yield break;
        }

        // Set before the first yield, so a second call in the same frame already sees it.
        IsPlaying = true;

        if (_sun.gameObject.activeSelf == false)
        {
            _sun.gameObject.SetActive(true);
        }

        if (_chest.gameObject.activeSelf == false)
        {
            _chest.gameObject.SetActive(true);
        }

        _sun.Play();
        _chest.Play();

        // Waits the chest's Length, computed once in Initialize.
        yield return new WaitForSeconds(_chest.Length);

        _chest.Stop();
        _sun.Stop();

        // Stop only halts emission, so this second leaves existing particles on screen before the
        // objects are hidden.
        yield return new WaitForSeconds(1f);

        _sun.gameObject.SetActive(false);
        _chest.gameObject.SetActive(false);

        IsPlaying = false;
    }

    public IEnumerator PlaySpinAnimation()
    {
        if (IsPlaying)
        {
            yield break;
        }

        IsPlaying = true;

        if (_sun.gameObject.activeSelf == false)
        {
            _sun.gameObject.SetActive(true);
        }

        if (_bottle.gameObject.activeSelf == false)
        {
            _bottle.gameObject.SetActive(true);
        }

        _sun.Play();
        _bottle.Play();

        yield return new WaitForSeconds(_bottle.Length);

        // The spin effect hides its objects right after the bottle's Length, without calling Stop
        // or adding the extra wait.
        _sun.gameObject.SetActive(false);
        _bottle.gameObject.SetActive(false);

        IsPlaying = false;
    }

    public void PlaySpecialOfferAnimation(IList<BundleItem> bundleItems, System.Action endCallback)
    {
        // With a null or empty list it only logs; endCallback is not invoked and no events are
        // raised.
        if (bundleItems == null || bundleItems.Count <= 0)
        {
            Debugger.Log("Can'r play special offer anumation, there are no items to show");
            return;
        }

        _specialOfferAnimationEndCallback = endCallback;
        _lastCreatedController = CreateAnimationPrefab(_specialOfferAnimationsCanvas);
        // On a new instance the removal finds nothing; the pattern keeps one subscription per
        // event.
        _lastCreatedController.End -= OnSpecialOfferAnimationEnd;
        _lastCreatedController.End += OnSpecialOfferAnimationEnd;

        _lastCreatedController.AnimationStart -= OnSpecialOfferAnimamtionStart;
        _lastCreatedController.AnimationStart += OnSpecialOfferAnimamtionStart;

        _lastCreatedController.ChestOpen -= OnSpecialOfferChestOpened;
        _lastCreatedController.ChestOpen += OnSpecialOfferChestOpened;

        _lastCreatedController.PlayPurchasedAnimation(bundleItems);
    }

    private void UnsubscribeFromSpecialOfferEvents()
    {
        _lastCreatedController.End -= OnSpecialOfferAnimationEnd;
        _lastCreatedController.AnimationStart -= OnSpecialOfferAnimamtionStart;
        _lastCreatedController.ChestOpen -= OnSpecialOfferChestOpened;
    }

    private BundlePurchasedAnimationController CreateAnimationPrefab(Canvas parent)
    {
        var prefab = GameObject.Instantiate(_specialOfferBundleAnimationPrefab);
        var rectTransform = prefab.GetComponent<RectTransform>();
        // Passing false keeps the prefab's local layout relative to the canvas instead of its
        // world position.
        rectTransform.SetParent(parent.transform, false);

        var controller = prefab.GetComponent<BundlePurchasedAnimationController>();

        return controller;
    }

    private void OnSpecialOfferAnimationEnd()
    {
        // Order: the caller's callback, then the public end event, then unsubscribing, then
        // destruction.
        _specialOfferAnimationEndCallback.SafeInvoke();
        SpecialOfferAnimationEnd.SafeInvoke();
        UnsubscribeFromSpecialOfferEvents();
        GameObject.Destroy(_lastCreatedController);
    }

    private void OnSpecialOfferAnimamtionStart()
    {
        SpecialOfferAnimationStart.SafeInvoke();
    }

    private void OnSpecialOfferChestOpened()
    {
        SpecialOfferChestOpen.SafeInvoke();
    }
}
