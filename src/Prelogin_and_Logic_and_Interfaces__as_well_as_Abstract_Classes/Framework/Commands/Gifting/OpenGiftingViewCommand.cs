/*
 * Opens the gifting content of the top wood bar only if gift data has already been fetched.
 * Otherwise it fails the command and starts a fetch, so the view is not shown during this run.
 */
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using PirateKings.Managers.Gifting;
using strange.extensions.command.impl;

namespace PirateKings.Framework.Commands.Gifting
{
    public class OpenGiftingViewCommand : Command
    {
        private readonly string _openTrigger;

        public OpenGiftingViewCommand(string openTrigger)
        {
            _openTrigger = openTrigger;
        }
        
        [Inject]
        public GiftDataManager GiftDataManager { get; set; }

        [Inject]
        public ITopWoodBar WoodBar { get; set; }

        public override void Execute()
        {
            var giftDataResponse = GiftDataManager.GetGiftDataResponse;
            
            if(giftDataResponse == null)
            {
                // The command is failed before the fetch is requested, and a later open has to be
                // triggered again.
                Fail();
                GiftDataManager.GetGiftData();
            }
            else
            {
                WoodBar.Show(TopWoodBarContentType.Gifting, _openTrigger);
                Release();
            }
        }
    }
}
