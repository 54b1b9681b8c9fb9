/*
 * Lets callers set a sprite, tint, label text and visibility on one popup element, and register
 * actions that run when it is clicked. The SpriteRenderer and Text are looked up on first use and
 * then reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TemplatePopupElement : MonoBehaviour, IPointerClickHandler {

    [SerializeField]
    private string _elementName;
    /// <summary>
    /// Falls back to the GameObject's name when no element name is serialized.
    /// </summary>
    public string ElementName { get { return string.IsNullOrEmpty(_elementName) ? name : _elementName; } }

    private Queue<Action> _onClickCallbackQueue = new Queue<Action>();
    private Text _text;
    private SpriteRenderer _spriteRend;
    private bool _isCached;

    public void OnPointerClick(PointerEventData e)
    {
        // Loops over a copy, so a callback that adds another callback does not break the loop; the
        // new one runs from the next click. Callbacks are never removed, so each runs on every
        // click in the order it was added.
        foreach (Action a in _onClickCallbackQueue.ToArray())
        {
            a();
        }
    }

    private void CacheComponentsIfNeeded()
    {
        if (_isCached)
        {
            return;
        }
        _spriteRend = GetComponent<SpriteRenderer>();
        _text = GetComponent<Text>();
        // Set even if a component was not found, so the lookup is not repeated.
        _isCached = true;
    }

    public void SetSprite(Sprite sprite)
    {
        CacheComponentsIfNeeded();
        _spriteRend.sprite = sprite;
    }

    public void SetColor(Color color)
    {
        CacheComponentsIfNeeded();
        _spriteRend.color = color;
    }

    public void SetText(string text)
    {
        CacheComponentsIfNeeded();
        _text.text = text;
    }

    public void AddOnClick(Action onClick)
    {
        CacheComponentsIfNeeded();
        _onClickCallbackQueue.Enqueue(onClick);
    }

    public void SetVisible(bool value)
    {
        CacheComponentsIfNeeded();
        // An inactive GameObject gets no pointer events, so hiding the element also stops its
        // click callbacks.
        gameObject.SetActive(value);
    }
}
