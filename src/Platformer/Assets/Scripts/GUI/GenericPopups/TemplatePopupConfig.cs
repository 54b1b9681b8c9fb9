/*
 * Collects per-element settings for a template popup, keyed by element name, and later pushes them
 * onto a live popup. Callers fill it through the Set methods, then call ApplyToPopup once the
 * popup has been instantiated. ApplyToPopup walks the popup's own elements and looks each name up
 * in the stored tables, so names with no matching element are ignored. After every element is
 * configured, the optional onApply hook runs for work that needs the whole popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TemplatePopup
{
    public class TemplatePopupConfig
    {
        /// <summary>
        /// Each table maps an element name to one setting; the Set methods index-assign, so a
        /// second call for the same name replaces the first, and a null name throws from the
        /// dictionary.
        /// </summary>
        private readonly Dictionary<string, Sprite> _spriteByElementId;
        private readonly Dictionary<string, Color> _spriteColorByElementId;
        private readonly Dictionary<string, string> _textByElementId;
        private readonly Dictionary<string, Action> _callbackByElementId;
        private readonly Dictionary<string, bool> _visibilityByElementId;
        /// <summary>
        /// Names whose click should close the popup; a set, so marking the same name twice has no
        /// extra effect.
        /// </summary>
        private readonly HashSet<string> _clickToClose;
        /// <summary>
        /// Left null by the parameterless constructor, in which case ApplyToPopup skips the hook.
        /// </summary>
        private readonly Action<TemplatePopupTemplate> _onApply;

        public TemplatePopupConfig()
        {
            _spriteByElementId = new Dictionary<string, Sprite>();
            _textByElementId = new Dictionary<string, string>();
            _spriteColorByElementId = new Dictionary<string, Color>();
            _callbackByElementId = new Dictionary<string, Action>();
            _visibilityByElementId = new Dictionary<string, bool>();
            _clickToClose = new HashSet<string>();
        }

        public TemplatePopupConfig(Action<TemplatePopupTemplate> onApply)
            : this()
        {
            _onApply = onApply;
        }

        public void SetText(string elementName, string text)
        {
            _textByElementId[elementName] = text;
        }

        public void SetSprite(string elementName, Sprite sprite)
        {
            _spriteByElementId[elementName] = sprite;
        }

        public void SetColor(string elementName, Color color)
        {
            _spriteColorByElementId[elementName] = color;
        }

        public void SetOnClick(string elementName, Action onClick)
        {
            _callbackByElementId[elementName] = onClick;
        }

        [Obsolete]
        public void SetOnClickSendMessage(string elementName, GameObject receiver, string functionName)
        {
            _callbackByElementId[elementName] = delegate
            {
                receiver.SendMessage(functionName);
            };
        }

        [Obsolete]
        public void SetOnClickSendMessage(string elementName, GameObject receiver, string functionName, string data)
        {
            _callbackByElementId[elementName] = delegate
            {
                receiver.SendMessage(functionName, data);
            };
        }

        public void SetClickToClose(string elementName)
        {
            _clickToClose.Add(elementName);
        }

        public void SetVisible(string elementName, bool value)
        {
            _visibilityByElementId[elementName] = value;
        }

        private void ApplyToElement(TemplatePopupTemplate popup, TemplatePopupElement e)
        {
            // Close is registered on the element before any custom callback for the same element.
            if (_clickToClose.Contains(e.ElementName))
            {
                e.AddOnClick(popup.Close);
            }

            if (_callbackByElementId.ContainsKey(e.ElementName))
            {
                e.AddOnClick(_callbackByElementId[e.ElementName]);
            }

            if (_textByElementId.ContainsKey(e.ElementName))
            {
                e.SetText(_textByElementId[e.ElementName]);
            }

            if (_spriteByElementId.ContainsKey(e.ElementName))
            {
                e.SetSprite(_spriteByElementId[e.ElementName]);
            }

            if (_spriteColorByElementId.ContainsKey(e.ElementName))
            {
                e.SetColor(_spriteColorByElementId[e.ElementName]);
            }

            if (_visibilityByElementId.ContainsKey(e.ElementName))
            {
                // Visibility toggles the element's whole GameObject rather than only its graphic.
                e.gameObject.SetActive(_visibilityByElementId[e.ElementName]);
            }
        }

        public void ApplyToPopup(TemplatePopupTemplate popup)
        {
            // Iterating the popup's elements, not the stored names, means settings for names the
            // popup lacks are dropped silently.
            foreach (TemplatePopupElement item in popup.GetElements())
            {
                ApplyToElement(popup, item);
            }

            // Runs last so the hook sees text, sprites and visibility already applied.
            if (_onApply != null)
            {
                _onApply(popup);
            }
        }
    }
}
