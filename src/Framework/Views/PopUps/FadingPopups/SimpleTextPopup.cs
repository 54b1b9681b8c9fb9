/*
 * Turns a message type plus optional format arguments into text from the shared string table and
 * passes it to the popup manager's text message display. GetMessageText picks the string for each
 * enum value and formats the ones that carry a value. Show builds the text, hands it over with the
 * input-blocking flag and display time, and ends the coroutine at once.
 */
using System.Collections;
using UnityEngine;

public class SimpleTextPopup : FadingPopup
{
    /// <summary>
    /// Values outside these members match no case and produce an empty message.
    /// </summary>
    public enum MessageTextType
    {
        PurchaseTokenSuccess,
        PurchaseSpinsSuccess,
        PurchaseCashSuccess,
        PurchaseFailure,
        TreasureChestUnavailable,
        ConnectionFailure,
        AttackIslandChanged,
        NotEnoughCash,
        ServerError,
        NoCoins,
        CoinAlreadyInserted,
        PurchaseInitiated,
        LoginFailed,
        GotIncentiveReward,
        FailedIncentiveReward,
        NotEnoughCashAndIAPNotWorking,
    }

    public UnityEngine.UI.Text Text;

    public string GetMessageText(MessageTextType type, params object[] parameters)
    {
        string message = string.Empty;

        switch (type)
        {
            case MessageTextType.PurchaseTokenSuccess:
                // The success messages for tokens, spins, cash and incentive rewards read
                // parameters[0], so calling them with no arguments throws
                // IndexOutOfRangeException.
                message = string.Format(PirateKingStrings.SimpleTextPopup.PurchaseTokenSuccess, parameters[0]);
                break;

            case MessageTextType.PurchaseFailure:
                message = PirateKingStrings.SimpleTextPopup.PurchaseFailure;
                break;

            case MessageTextType.TreasureChestUnavailable:
                // Here the whole array becomes the format argument list, so each {n} placeholder
                // takes parameters[n]; with no parameters, any placeholder in the string throws
                // FormatException.
                message = string.Format(PirateKingStrings.SimpleTextPopup.TreasureChestUnavailable, parameters);
                break;

            case MessageTextType.ConnectionFailure:
                message = PirateKingStrings.SimpleTextPopup.ConnectionFailure;
                break;

            case MessageTextType.AttackIslandChanged:
                message = PirateKingStrings.SimpleTextPopup.AttackIslandChanged;
                break;

            case MessageTextType.NotEnoughCash:
                message = PirateKingStrings.SimpleTextPopup.NotEnoughCash;
                break;

            case MessageTextType.ServerError:
                // Format with no arguments still treats the string as a format, so braces in it
                // are parsed rather than shown as they are.
                message = string.Format(PirateKingStrings.SimpleTextPopup.ServerError);
                break;

            case MessageTextType.NoCoins:
                message = PirateKingStrings.SimpleTextPopup.NoCoins;
                break;   

            case MessageTextType.CoinAlreadyInserted:
                message = PirateKingStrings.SimpleTextPopup.CoinAlreadyInserted;
                break;

            case MessageTextType.PurchaseSpinsSuccess:
                message = string.Format(PirateKingStrings.SimpleTextPopup.PurchaseSpinsSuccess, parameters[0]);
                break;

            case MessageTextType.PurchaseCashSuccess:
                message = string.Format(PirateKingStrings.SimpleTextPopup.PurchaseCashSuccess, parameters[0]);
                break;

            case MessageTextType.PurchaseInitiated:
                message = PirateKingStrings.SimpleTextPopup.PurchaseInitiated;
                break;

            case MessageTextType.LoginFailed:
                message = PirateKingStrings.SimpleTextPopup.GamecenterLoginFailed;
                break;

            case MessageTextType.GotIncentiveReward:
                message = string.Format(PirateKingStrings.SimpleTextPopup.GotIncentiveReward, parameters[0]);
                break;
            
            case MessageTextType.FailedIncentiveReward:
                message = PirateKingStrings.SimpleTextPopup.FailedVideoWatch;
                break;

            case MessageTextType.NotEnoughCashAndIAPNotWorking:
                message = PirateKingStrings.SimpleTextPopup.NotEnoughCashAndIapNotWorking;
                break;
        }

        return message;
    }

    /// <summary>
    /// showTime defaults to -1 and is passed through unchanged; the parameters after it fill
    /// GetMessageText's placeholders.
    /// </summary>
    public IEnumerator Show(MessageTextType messageText, bool disableInput, float showTime = -1f, params object[] parameters)
    {
        string message = GetMessageText(messageText, parameters);

        MideRel.JellyServiceLocator.StrangePopupManager.ShowTextMessage(message, disableInput, showTime);
        yield break;
    }

    protected override void SetModals()
    {

    }
}
