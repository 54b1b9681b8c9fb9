namespace PirateKings.Input
{
    /// <summary>
    /// Swipe request contract
    /// </summary>
    public enum SwipeDirection
    {
        /// <summary>
        /// Swiping Up
        /// </summary>
        Up,

        /// <summary>
        /// Swiping Down
        /// </summary>
        Down,

        /// <summary>
        /// Swiping Left
        /// </summary>
        Left,

        /// <summary>
        /// Swiping Right
        /// </summary>
        Right
    }
}
