/*
 * Holds the exact trigger names for main camera transitions, so callers share one spelling.
 * Matching uses the string values, spaces and parentheses included, not the constant names.
 */
namespace PirateKings.Game.Camera
{
	public static class MainCameraTransitionTriggers
	{
	    public const string WHEEL_TO_SLOT = "WheelToSlot";
        public const string WHEEL_TO_MY_ISLAND = "WheelToMyIsland";
        public const string MY_ISLAND_TO_SLOT = "MyIslandToSlot";
        public const string WHEEL_TO_STEAL_POINT = "WheelToIslandsPoint";
        public const string STEAL_POINT_TO_WHEEL = "PointToWheel";
        public const string WHEEL_TO_ATTACK = "WheelToAttack";
        public const string ATTACK_TO_WHEEL = "WheelToAttack (Return)";
        public const string SLOT_RESULT_ANIMATION = "Slot Machine Result";
        public const string ZOOM_ON_CHEST_ANIMATION = "Zoom On Chest";
        public const string ZOOM_ON_CHEST_ANIMATION_RETURN = "Zoom On Chest (return)";
        /// <summary>
        /// Holds a {0} placeholder, so it has to be filled in through composite formatting before
        /// use, unlike the other names.
        /// </summary>
        public const string SPOT_TO_ISLAND = "PointToIsland{0}";
        public const string MY_ISLAND_TO_WHEEL = "MyIslandToWheel";
        public const string SLOT_TO_WHEEL = "SlotToWheel";
        public const string ZOOM_IN_PAYTABLE = "Zoom In Paytable";
	    public const string ZOOM_OUT_PAYTABLE = "Zoom Out Paytable";
	}
}
