/*
 * Creates popup instances from prefabs under Resources and attaches them to a UI canvas. The
 * prefab path is built from the template enum name; the instance is parented to the serialized
 * canvas or, when none is set, to the first Canvas found in the scene. An optional close callback
 * is registered on the popup before it is returned, and null is returned if loading or
 * instantiation fails.
 */
using System;
using UnityEngine;

public class TemplatePopupManager : MonoBehaviour {
    public enum PopupTemplateType
    {
        GameSaveConflict,
        UpdateClient,
        RetryConnectionMobile,
        RetryConnectionWeb,
        GameCenterError,
        FbConnectFailMobile,
        FbPermissionFailMobile,
        LoginControls,
        LoginControlsOld,
        FbConnectFailWeb,
        FbPermissionFailWeb,
        AutoSpinTutorial,
    }

    [Serializable]
    public class TemplatePopupToNameLink
    {
        public PopupTemplateType TemplateType;
        public TemplatePopupTemplate Template;
    }

    [SerializeField]
    private Canvas _popupCanvas;

    private Canvas GetDefaultCanvas()
    {
        // The lookup runs only while no canvas is assigned, and its result is cached for later
        // calls.
        if (_popupCanvas == null) {
            _popupCanvas = GameObject.FindObjectOfType<Canvas>();
        }
        return _popupCanvas;
    }
    
    // Loads a popup using defined templates stored in resources
    public TemplatePopupTemplate LoadPopupTemplate(PopupTemplateType templateType, Action onClose = null)
    {
        // The enum value's name is appended, so UpdateClient loads "Popups/PopupUpdateClient".
        string resourcePath = "Popups/Popup" + templateType;
        UnityEngine.Object target = Resources.Load(resourcePath);

        // Failed to load popup
        if (target == null) {
            Debug.LogError("Failed to load popup template from Resources: " + resourcePath);
            return null;
        }

        // Instantiate popup
        GameObject ret = Instantiate(target) as GameObject;
        if (ret == null) {
            Debug.LogError("Failed to instantiate popup template from Resources: " + resourcePath);
            return null;
        }

        // Set up popup
        TemplatePopupTemplate popup = ret.GetComponent<TemplatePopupTemplate>();
        // Passing false keeps the prefab's local layout instead of preserving its world position
        // under the new parent.
        popup.transform.SetParent(GetDefaultCanvas().transform, false);
        popup.RectTransform.anchoredPosition = Vector2.zero;
        popup.RegisterOnClose(onClose);
        return popup;
    }
}
