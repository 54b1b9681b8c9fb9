/*
 * Runtime side of a template popup: it indexes its named child elements, handles opening and
 * closing effects, and runs close callbacks. Elements are gathered once, on first lookup, into a
 * name-keyed cache. Awake subscribes to the back-button close event and OnDestroy removes that
 * subscription. Close starts a coroutine that clears the dark background, optionally fades out,
 * plays a click sound, fires the registered close callbacks once and then destroys the popup
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MideRel;
using MideRel.Utils;
using PirateKings.GUI.Darkbackground;

public class TemplatePopupTemplate : MonoBehaviour
{
    private const float FADE_OUT_TIME = 0.25f;

    private RectTransform _rectTransform;
    private Dictionary<string, TemplatePopupElement> _elementById;
    private Animator _animator;

    /// <summary>
    /// The fade flags are read in Start and in the close coroutine, so they must be set before the
    /// first frame for fade-in to take effect.
    /// </summary>
    public bool IsCloseByBackButton { get; set; }
    public bool IsOpenWithFadeIn { get; set; }
    public bool IsCloseWithFadeOut { get; set; }
    public RectTransform RectTransform { get { return _rectTransform ?? (_rectTransform = GetComponent<RectTransform>()); } }

    event Action _onClose;

    protected void Awake()
    {
        _animator = GetComponent<Animator>();
        JellyServiceLocator.AndroidInput.OnClosePopup += OnBackButtonClosePopup;
    }

    protected void Start()
    {
        if ( UguiDarkBackgrounds.Instance != null ) 
        {
            JBMonoHelper.HelperGameObject.StartCoroutine( UguiDarkBackgrounds.Instance.SetBackground( UguiDarkBackgrounds.BackgroundType.AutoSpinBackground, false ) );
        }

        if ( IsOpenWithFadeIn ) {
            // Alpha is zeroed before the animation plays, so the popup does not flash fully
            // visible first; this needs a CanvasGroup and an Animator on the same object.
            GetComponent<CanvasGroup>().alpha = 0;
            _animator.Play( "FadeIn" );
        }
    }

    /// <summary>
    /// Returns true only when this popup consumed the back press by closing.
    /// </summary>
    private bool OnBackButtonClosePopup()
    {
        if (IsCloseByBackButton) {
            Close();
            return true;
        }
        return false;
    }

    private void ForceCacheElements()
    {
        _elementById = new Dictionary<string, TemplatePopupElement>();
        // Without includeInactive, elements on inactive objects are left out, and anything added
        // after the first lookup is never cached.
        foreach (TemplatePopupElement element in GetComponentsInChildren<TemplatePopupElement>()) {
            // Check if popup already has element of `name` 
            if (_elementById.ContainsKey(element.ElementName)) {
                throw new Exception("Popup already contains element named " + element.ElementName);
            }
            _elementById[element.ElementName] = element;
        }
    }

    private void CacheElementsIfUncached()
    {
        if (_elementById == null) {
            ForceCacheElements();
        }
    }

    public TemplatePopupElement GetElement(string name)
    {
        CacheElementsIfUncached();
        // Throws KeyNotFoundException for an unknown name; TryGetElement returns null instead.
        return _elementById[name];
    }

    public TemplatePopupElement TryGetElement(string name)
    {
        CacheElementsIfUncached();
        TemplatePopupElement value;
        if (_elementById.TryGetValue(name, out value)) {
            return value;
        }
        return null;
    }

    public void RegisterOnClose(Action onClose)
    {
        // Combining with null leaves the event unchanged, so a null onClose passed by the manager
        // is harmless.
        _onClose += onClose;
    }

    public IEnumerable<TemplatePopupElement> GetElements()
    {
        CacheElementsIfUncached();
        return _elementById.Values;
    }

    public void Close()
    {
        StartCoroutine(InternalClose());
    }

    private IEnumerator InternalClose()
    {
        if ( UguiDarkBackgrounds.Instance != null ) 
        {
            JBMonoHelper.HelperGameObject.StartCoroutine( UguiDarkBackgrounds.Instance.SetBackground( UguiDarkBackgrounds.BackgroundType.None, false ) );
        }

        if (IsCloseWithFadeOut)
        {
            _animator.Play( "FadeOut" );
            yield return new WaitForSeconds( FADE_OUT_TIME );
        }


        if ( AudioManager.Instance != null ) 
        {
            AudioManager.Instance.PlayFX( AudioManager.SoundFXType.UIClick, false, 0.0f, 1.0f );
        }

        if (_onClose != null) {
            // Handle callback
            _onClose();
            // Cleared after invoking so the callbacks run at most once.
            _onClose = null;
        }

        // Done closing, destroy me
        Destroy(gameObject);
    }

    protected void OnDestroy()
    {
        JellyServiceLocator.AndroidInput.OnClosePopup -= OnBackButtonClosePopup;
    }
}
