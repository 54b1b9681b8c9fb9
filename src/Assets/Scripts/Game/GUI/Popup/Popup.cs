/*
 * Base class for popups that handles shared open and close side effects: the input lock, the dark
 * background, the modal close button and an optional auto-close timer. Awake registers the
 * subclass's GotCloseEvent with the Android close-popup event, and OnDestroy removes it again.
 * Show and Close must be used as a pair: Close undoes the input lock that Show took, but only when
 * Show was asked to disable input.
 */
using System.Collections;
using MideRel;
using MideRel.Extensions;
using PirateKings.Input;
using TMPro;
using UnityEngine;

public abstract class Popup : MonoBehaviour
{
    protected tk2dSprite _sprite;
    
    protected bool _disableInput;
    
    /// <summary>
    /// if you don't have time to the popup to close, set null
    /// </summary>
    public UIButton CloseButton;
    [SerializeField]
    private int _backgroundSortingLayer = 0;

    protected InputLockObject _inputLock;
    
    public bool AffectsGUIBackground = true;
    
    public DarkBackgrounds.BackgroundType BackgroundType = DarkBackgrounds.BackgroundType.PopupBackground;
    
    public bool IsOpen { get; protected set; }
    
    protected abstract bool GotCloseEvent();
    
    protected virtual void Awake()
    {
        _sprite = GetComponent<tk2dSprite>();
        
        // Removing the handler before adding it keeps this instance registered at most once.
        AndroidInput.OnClosePopup -= GotCloseEvent;
        AndroidInput.OnClosePopup += GotCloseEvent;
    }

    protected virtual void SetModals()
    {
        if (CloseButton != null)
        {
            JellyServiceLocator.InputManager.SetModal(CloseButton.gameObject);
        }
    }
    
    /// <summary>
    /// This is an iterator method, so none of this body runs until the enumerator is advanced, for
    /// example by StartCoroutine.
    /// </summary>
    public virtual IEnumerator Show(bool disableInput, float showTime = -1)
    {
        _disableInput = disableInput;
        IsOpen = true;

        if (_disableInput)
        {
            // The lock handle is kept so that Close can release exactly this lock.
            _inputLock = JellyServiceLocator.InputManager.LockInput(new InputLockRequest(InputMode.None, name, "Show popup"));
        }

        if (AffectsGUIBackground)
        {
            ShowDarkBackground();
        }

        SetModals();
        
        if (showTime > 0)//activate timer
        {
            // Close is scheduled by name. A showTime of 3 closes the popup after 3 seconds. The
            // default of -1, or 0, schedules nothing.
            Invoke("Close", showTime);
        }

        yield break;
    }

    protected virtual void ShowDarkBackground()
    {
        JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.Show(BackgroundType, _backgroundSortingLayer);
    }

    public virtual void Close()
    {
        IsOpen = false;
        if (AffectsGUIBackground)
        {
            JellySingletonHolder<DarkBackgrounds, DarkBackgrounds>.Instance.Close(BackgroundType);
        }
        // The modal is cleared even when no close button was made modal.
        JellyServiceLocator.InputManager.ClearModal();
        
        if (_disableInput)
        {
            JellyServiceLocator.InputManager.UnlockInput(_inputLock);
        }
    }

    public virtual void OnDestroy()
    {
        AndroidInput.OnClosePopup -= GotCloseEvent;
    }
    
    private AndroidInputManager AndroidInput
    {
        get => JellyServiceLocator.AndroidInput;
    }
}
