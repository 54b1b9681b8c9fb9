/*
 * Opens the top wood bar on its friends-connect content with the trigger string given at
 * construction, then releases at once because nothing waits on a reply.
 */
#pragma warning disable 649
using PirateKings.Assets.Scripts.GUI.TopWoodBar;
using strange.extensions.command.impl;

namespace PirateKings.Assets.Scripts.Framework.Commands.FriendsConnect
{
    public class OpenFriendsConnectCommand : Command
    {
        private readonly string _openTrigger;

        public OpenFriendsConnectCommand(string openTrigger)
        {
            _openTrigger = openTrigger;
        }
        
        [Inject]
        public ITopWoodBar WoodBar { get; set; }

        public override void Execute()
        {
            WoodBar.Show(TopWoodBarContentType.FriendsConnect, _openTrigger);
            Release();
        }
    }
}
