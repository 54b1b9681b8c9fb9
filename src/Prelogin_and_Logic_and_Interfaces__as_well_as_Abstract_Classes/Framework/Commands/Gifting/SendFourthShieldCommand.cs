/*
 * Sends a fourth shield to the player with the given Facebook id through the server client.
 * Execute neither retains nor releases the command, and no response is handled.
 */
using strange.extensions.command.impl;

namespace PirateKings.Framework.Commands.Gifting
{
    public class SendFourthShieldCommand : Command
    {
        [Inject]
        public CKMClient CkMClient { get; set; }
        
        private readonly string _receiverFacebookId;

        public SendFourthShieldCommand(string receiverFacebookId)
        {
            _receiverFacebookId = receiverFacebookId;
        }

        public override void Execute()
        {
            CkMClient.SendFourthShield(_receiverFacebookId);
        } 
    }
}
