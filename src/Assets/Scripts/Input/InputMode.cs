namespace PirateKings.Input
{
    /// <summary>
    /// Request to set the current input state
    /// </summary>
    public enum InputMode
    {
        /// <summary>
        /// No input
        /// </summary>
        None,

        /// <summary>
        /// Sets input to only the GUI
        /// </summary>
        GuiOnly,

        /// <summary>
        /// Sets input to only uGUI
        /// </summary>
        UGuiOnly,

        /// <summary>
        /// Sets input to only the game world
        /// </summary>
        GameWorldOnly,

        /// <summary>
        /// Sets input to all
        /// </summary>
        All
    }
}
