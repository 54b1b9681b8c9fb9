public enum NonLeaderBoardWoodBarButtons
{
    Send = 1
}
