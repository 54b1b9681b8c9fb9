namespace PirateKings.Input
{
    public class InputLockRequest
    {
        public InputLockRequest(InputMode inputMode, string requesterName, string reason, bool lockAndroidBackButton = true)
        {
            InputMode = inputMode;
            RequesterName = requesterName;
            Reason = reason;
            LockAndroidBackButton = lockAndroidBackButton;
        }

        public InputMode InputMode { get; private set; }

        public string RequesterName { get; private set; }

        public string Reason { get; private set; }

        public bool LockAndroidBackButton { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} locked input to {1}: {2}", RequesterName, InputMode, Reason);
        }
    }
}
