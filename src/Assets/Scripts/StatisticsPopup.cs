/*
 * Fills a popup's text fields from a Statistics object and shows or hides the popup by toggling
 * its game object. Cash totals get a leading dollar sign and digit grouping, while counts are
 * written as plain numbers. Closing clears the dark background before running the base popup
 * close.
 */
using I2.Loc;
using Assets.Scripts.GUI;
using MideRel.Utils;
using PirateKings;
using PirateKings.GUI.Darkbackground;
using PirateKings.GUI.Popups.Base;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsPopup : AbstractPopup
{
    [SerializeField]
    private GameObject _scrollbar;

    [SerializeField]
    private GameObject _scrollViewRect;

    [SerializeField]
    private Text _globalCashSumText;

    [SerializeField]
    private Text _attacksBlockedText;

    [SerializeField]
    private Text _attacksDamagedText;

    [SerializeField]
    private Text _attacksDestroyedText;

    [SerializeField]
    private Text _friendsAttackedAmountText;

    [SerializeField]
    private Text _damageCausedSumText;

    [SerializeField]
    private Text _defendsBlockedText;

    [SerializeField]
    private Text _defendsDamagedText;

    [SerializeField]
    private Text _defendsDestroyedText;

    [SerializeField]
    private Text _timesStolenText;

    [SerializeField]
    private Text _foundCashKingText;

    [SerializeField]
    private Text _cashStolenSumText;

    [SerializeField]
    private Text _timesStolenFromText;

    [SerializeField]
    private Text _cashStolenFromSumText;

    [SerializeField]
    private Text _totalSlotSpinsText;

    [SerializeField]
    private Text _cashFromSlotSumText;

    [SerializeField]
    private Text _timesChestUnlockedText;

    [SerializeField]
    private Text _cashFromChestSumText;

    /// <summary>
    /// StatisticsManager.Show calls this to detach the popup's back-button handler before showing
    /// it.
    /// </summary>
    public void UnsubscribeFromBackButton()
    {
        UnRegisterFromOnBackClicked();
    }

    public override void Show(object data)
    {
        gameObject.SetActive(true);
        // data must be a Statistics instance; any other type throws InvalidCastException here, and
        // null fails on the first member access below.
        Statistics statistics = (Statistics)data;

        // N0 groups digits and drops decimals using the current culture, so 1234567 becomes
        // "$1,234,567" under en-US; every cash sum below uses the same pattern.
        _globalCashSumText.text = string.Format("${0}", statistics.GlobalCashSum.ToString("N0"));
        // Attacks and Defends are nested objects, each holding its own Blocked, Damaged and
        // Destroyed counts.
        _attacksBlockedText.text = statistics.Attacks.Blocked.ToString();
        _attacksDamagedText.text = statistics.Attacks.Damaged.ToString();
        _attacksDestroyedText.text = statistics.Attacks.Destroyed.ToString();
        _friendsAttackedAmountText.text = statistics.FriendsAttackedAmount.ToString();
        _damageCausedSumText.text = string.Format("${0}", statistics.DamageCausedSum.ToString("N0"));
        _defendsBlockedText.text = statistics.Defends.Blocked.ToString();
        _defendsDamagedText.text = statistics.Defends.Damaged.ToString();
        _defendsDestroyedText.text = statistics.Defends.Destroyed.ToString();
        _timesStolenText.text = statistics.TimesStolen.ToString();
        _foundCashKingText.text = statistics.FoundCashKing.ToString();
        _cashStolenSumText.text = string.Format("${0}", statistics.CashStolenSum.ToString("N0"));
        _timesStolenFromText.text = statistics.TimesStolenFrom.ToString();
        _cashStolenFromSumText.text = string.Format("${0}", statistics.CashStolenFromSum.ToString("N0"));
        _totalSlotSpinsText.text = statistics.TotalSlotSpins.ToString();
        _cashFromSlotSumText.text = string.Format("${0}", statistics.CashFromSlotSum.ToString("N0"));
        _timesChestUnlockedText.text = statistics.TimesChestUnlocked.ToString();
        _cashFromChestSumText.text = string.Format("${0}", statistics.CashFromChestSum.ToString("N0"));
    }

    public void Hide()
    {
        // Only deactivates the object; unlike ClosePopup, it does not clear the background or call
        // Close.
        gameObject.SetActive(false);
    }

    public void ClosePopup()
    {
        // The coroutine runs on a separate helper object because Unity stops coroutines on
        // inactive objects, so it keeps running if Close deactivates this popup.
        JBMonoHelper.HelperGameObject.StartCoroutine(UguiDarkBackgrounds.Instance.SetBackground(UguiDarkBackgrounds.BackgroundType.None, false));
        Close();
    }
}
