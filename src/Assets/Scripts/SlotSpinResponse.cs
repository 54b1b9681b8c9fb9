public class SlotSpinResponse : BaseServerResponse
{
    public SlotMachineResultType Result;
    public long WonAmount;
    public int FreeSlotSpinsCount;
}
