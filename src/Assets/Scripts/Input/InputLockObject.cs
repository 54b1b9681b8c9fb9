namespace PirateKings.Input
{
    public class InputLockObject
    {
        public InputLockObject(InputLockRequest inputLockRequest)
        {
            InputLockRequest = inputLockRequest;
        }

        public InputLockRequest InputLockRequest { get; private set; }

        public override string ToString()
        {
            return InputLockRequest.ToString();
        }
    }
}
