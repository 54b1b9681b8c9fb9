public class WheelTutorialData
{
    public int WheelTutorialEndSpins;
}
