/*
 * Shares the game through the share service with a localized title and text chosen by the event
 * carried on the injected signal. Execute logs the event, maps it to an analytics trigger and logs
 * that too. It then builds the message from the localized text, a space, and the share link read
 * from the stored login response variables.
 */
using MideRel.ShareGame;
using PirateKings.Framework.DataTypes;
using PirateKings.Framework.Signals.ShareGame;
using PirateKings.Managers.Language;
using strange.extensions.command.impl;

namespace PirateKings.Framework.Commands.ShareGame
{
    public class ShareGameCommand : Command
    {
        [Inject] public ShareGameSignal SourceSignal { get; set; }
        [Inject] public IShareGameManager ShareService { get; set; }
        [Inject] public ILanguageManager LanguageManager { get; set; }

        public ShareGameCommand() {}

        public override void Execute()
        {
            LogShareGameCommand();

            var analyticsTrigger = GetAnalyticsTrigger(SourceSignal.ShareGameEvent);
            AnalyticsManager.LogShareGame(analyticsTrigger);

            var localizedData = LanguageManager.ShareGameLocalizedData;

            var title = GetShareGameTitle(localizedData);
            // Read from the cached login response, so a login must have completed before this
            // command runs.
            var link = LoginResponseContainer.LoginResponse.Variables.share_game_link;
            // Example: localized text "Join me" and link L give the message "Join me L".
            var text = string.Format("{0} {1}", GetShareGameText(localizedData), link);

            ShareService.ShareMessage(title, text);
        }

        private void LogShareGameCommand()
        {
            var message = string.Format("ShareGame: [{0}]", SourceSignal.ShareGameEvent);
            Debugger.Log(message, Debugger.LogLevelType.Log);
        }
        
        /// <summary>
        /// The three attack events all map to Attack. MainMenuClick and any unlisted event map to
        /// MenuButton.
        /// </summary>
        private ShareGameTrigger GetAnalyticsTrigger(ShareGameEvent shareGameEvent)
        {
            switch (shareGameEvent)
            {
                case ShareGameEvent.AttackDamage:
                case ShareGameEvent.AttackDestroy:
                case ShareGameEvent.AttackShield:
                    return ShareGameTrigger.Attack;
                case ShareGameEvent.Steal:
                    return ShareGameTrigger.Steal;
                case ShareGameEvent.MainMenuClick:
                    return ShareGameTrigger.MenuButton;
                case ShareGameEvent.PromoPopupClick:
                    return ShareGameTrigger.PromoPopup;
                default:
                    return ShareGameTrigger.MenuButton;
            }
        }

        /// <summary>
        /// PromoPopupClick, MainMenuClick and any unlisted event use the promo popup title; the
        /// remaining events pick their own field.
        /// </summary>
        private string GetShareGameTitle(ShareGameLocalizedData data)
        {
            switch (SourceSignal.ShareGameEvent)
            {
                case ShareGameEvent.PromoPopupClick:
                case ShareGameEvent.MainMenuClick:
                    return data.PromoPopupTitle;
                case ShareGameEvent.Steal:
                    return data.StealTitle;
                case ShareGameEvent.AttackShield:
                    return data.AttackShieldTitle;
                case ShareGameEvent.AttackDamage:
                    return data.AttackDamageTitle;
                case ShareGameEvent.AttackDestroy:
                    return data.AttackDestroyTitle;
                default:
                    return data.PromoPopupTitle;
            }
        }
        
        /// <summary>
        /// Uses the same event grouping as the title but picks the text fields; Execute puts the
        /// result in front of the share link.
        /// </summary>
        private string GetShareGameText(ShareGameLocalizedData data)
        {
            switch (SourceSignal.ShareGameEvent)
            {
                case ShareGameEvent.PromoPopupClick:
                case ShareGameEvent.MainMenuClick:
                    return data.PromoPopupText;
                case ShareGameEvent.Steal:
                    return data.StealTitle;
                case ShareGameEvent.AttackShield:
                    return data.AttackShieldText;
                case ShareGameEvent.AttackDamage:
                    return data.AttackDamageShareText;
                case ShareGameEvent.AttackDestroy:
                    return data.AttackDestroyText;
                default:
                    return data.PromoPopupText;
            }
        }
    }
}
