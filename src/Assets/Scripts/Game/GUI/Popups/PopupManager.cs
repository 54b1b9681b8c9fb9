/*
 * Creates avatar-related popups from serialized prefabs, one at a time, parents each under a named
 * canvas and tracks it until it is destroyed. Requests made while a popup is alive are dropped.
 * When the popup raises OnDestroyed, the manager clears its reference and reports the popup's type
 * on the gameplay event bus. It also resets the dark background when the popup asks for that.
 */
using MideRel;
using MideRel.Extensions;
using PirateKings.Framework.DataTypes;
using PirateKings.GUI.Darkbackground;
using PirateKings.GUI.Popups;
using PirateKings.GUI.Popups.Base;
using UnityEngine;

public class PopupManager : MonoBehaviour
{

    [SerializeField] private NewAvatarPopup _newAvatarPopupPrefab;
    [SerializeField] private DuplicateAvatarPopup _duplicateAvatarPopupPrefab;
    [SerializeField] private FirstTimeAvatarPopup _firstTimeAvatarPopup;

    private AbstractPopup _currentPopup;
    /// <summary>
    /// For a Unity object, the `!=` check treats a destroyed popup as null.
    /// </summary>
    private bool IsPopupAlive => _currentPopup != null;


    public void ShowNewAvatarPopup(PirateAvatarReceiveSequenceData sequenceData)
    {
        InternalShowPopup(sequenceData, _newAvatarPopupPrefab, "FX UI Canvas");
    }

    public void ShowDuplicateAvatarPopup(PirateAvatarReceiveSequenceData sequenceData)
    {
        InternalShowPopup(sequenceData, _duplicateAvatarPopupPrefab, "FX UI Canvas");
    }

    public void ShowFirstTimeAvatarPopup(FirstTimeAvatarPayload firstTimeAvatarPayload)
    {
        InternalShowPopup(firstTimeAvatarPayload, _firstTimeAvatarPopup, "UI Canvas");

    }

    private void InternalShowPopup(object data, AbstractPopup abstractPopup, string parentObjectName = "")
    {
        if (IsPopupAlive)
        {
            // A request made while a popup is alive is discarded.
            return;
        }

        _currentPopup = CreateNewPopup(abstractPopup);

        // Must run after _currentPopup is assigned, because SetParent reparents that instance.
        SetParent(parentObjectName);

        // Removing before adding keeps a single handler on the instance.
        _currentPopup.OnDestroyed -= PopupOnDestroyed;
        _currentPopup.OnDestroyed += PopupOnDestroyed;

        _currentPopup.Show(data);
    }

    private void SetParent(string parentObjectName)
    {
        Transform parentTransform = transform;

        if (!string.IsNullOrEmpty(parentObjectName))
        {
            // GameObject.Find only finds active objects; if none matches, reading .transform
            // throws NullReferenceException.
            parentTransform = GameObject.Find(parentObjectName).transform;
        }

        // Passing false keeps the prefab's local position, rotation and scale under the new
        // parent.
        _currentPopup.transform.SetParent(parentTransform, false);
    }

    private void PopupOnDestroyed(bool closeUguiDarkBackground)
    {
        _currentPopup.OnDestroyed -= PopupOnDestroyed;

        // The type is read before the reference is cleared, because the report needs it afterward.
        var type = _currentPopup.GetType();
        _currentPopup = null;

        JellyServiceLocator.GameplayEventBus.ReportAbstractPopupDestoryed(type);

        if (JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance != null && closeUguiDarkBackground)
        {
            // The coroutine runs on a shared helper object, not on this manager.
            MideRel.Utils.JBMonoHelper.HelperGameObject.StartCoroutine(JellySingletonHolder<UguiDarkBackgrounds, UguiDarkBackgrounds>.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None));
        }
    }

    private AbstractPopup CreateNewPopup(AbstractPopup popupPrefab)
    {
        var newPopup = Instantiate(popupPrefab);
        return newPopup;
    }
}
