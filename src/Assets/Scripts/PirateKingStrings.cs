/// <summary>
/// The client's English texts.
/// </summary>
public static class PirateKingStrings
{
    public const string ComingSoon = "Coming Soon";
    public const string IslandMap = "Island Map";
    public const string Global = "Global";
    public const string Friends = "Friends";
    public const string TopPirates = "Top Pirates";
    public const string TopFriends = "Top Friends";
    public const string YouGotPirateFormat = "You got a {0} pirate!";

    public static class ActionPopup
    {
        public const string AttackBlocked = "Blocked by a shield!";
        public const string AttackDamagedFormat = "{0} damaged!";
        public const string AttackDestroyedFormat = "{0} destroyed!";
    }

    public static class BragManager
    {
        public const string ShieldBragTemplateBlock1 = "My shield blocked an attack!";
        public const string ShieldBragTemplateBlock2 = "Nobody breaks through my shields.";
        public const string DamageBragTemplateBlock1 = "I damaged an island!";
        public const string DamageBragTemplateBlock2 = "Watch out, I'm on the attack.";
        public const string DestroyBragTemplateBlock1 = "I destroyed an island!";
        public const string DestroyBragTemplateBlock2 = "Nothing is left standing.";
        public const string StealBragTemplateBlock1 = "I raided a pirate's treasure!";
        public const string StealBragTemplateBlock2 = "Guard your gold, mateys.";
    }

    public static class Buttons
    {
        public const string FreeVideoButton = "FREE";
    }

    public static class ChangeName
    {
        public const string NameRules = "Names use 3 to 12 letters or numbers.";
        public const string NameAlreadyExists = "This name is already taken.";
        public const string SwearFilter = "Please choose a different name.";
        public const string ProblemWithUpdatingName = "There was a problem updating your name. Try again.";
    }

    public static class DuplicatePopup
    {
        public const string DuplicateAvatarPopupTitle = "You already have this pirate!";
        public const string DuplicateAvatarPopupDisclaimer = "Duplicates turn into pirate credits.";
        public const string DuplicateAllAvatarsCollected = "You collected all the pirates!";
        public const string DuplicateAvatarCreditsReceived = "{0}+{1}{2} pirate credits";
        public const string DuplicateBarFull = "FULL";
    }

    public static class FacebookConnect
    {
        public const string ConnectTitleText = "Connect to Facebook";
        public const string InviteTitleText = "Invite your friends";
        public const string ConnectedTitle = "Connected!";
        public const string GameSaved = "Your game is saved.";
        public const string GetCashFormat = "Get {0} cash";
        public const string GetSpinsFormat = "Get {0} spins";
        public const string GetStarsFormat = "Get {0} stars";
        public const string CashRewardReceived = "+{0} cash";
        public const string SpinRewardReceived = "+{0} spins";
        public const string StarRewardReceived = "+{0} stars";
    }

    public static class Formats
    {
        public const string ContinueAsFormat = "Continue as {0}";
        public const string ExtraSpinsFormat = "{0} spins";
        public const string InvitedFriendsFormat = "{0}/{1} friends invited";
        public const string SelectedFormat = "{0} selected";
        public const string SpinsInFormat = "+{0} spins in {1}";
        public const string SpinsWhenFriendJoinsFormat = "Get {0} spins when a friend joins!";
    }

    public static class LocalNotifications
    {
        public const string LocalBucketFull = "Your gold bucket is full! Come collect it.";
        public const string LocalBucketFullSleep = "Your gold bucket filled up while you slept.";
        public const string LocalDailycoin = "Your daily coin is ready!";
        public const string LocalGeneralCanBuy = "You have enough cash to build. Come back!";
        public const string LocalGeneralMissYou = "Your island misses you, captain!";
        public const string LocalSpinsFull = "Your spins are full!";
    }

    public static class NoFreeVideoPopup
    {
        public const string NoFreeVideoPopupTitle = "No free chest";
        public const string NoFreeVideoPopupSubTitle = "Come back later";
        public const string NoFreeVideoPopupText = "There are no more free chests today.";
        public const string NoFreeVideoPopupTimerText = "Next chest in {0:D2}:{1:D2}:{2:D2}";
    }

    public static class PirateAvatar
    {
        public const string Common = "Common";
        public const string Rare = "Rare";
        public const string Special = "Special";
        public const string Legendary = "Legendary";
        public const string AvatarsCollected = "{0}/{1} collected";
    }

    public static class Powerups
    {
        public const string FasterMinersPopupDescription = "Your miners work x{0} faster!";
    }

    public static class Settings
    {
        public const string ConnectFBTextFormat = "Connect and get {0} spins";
    }

    public static class ShareGame
    {
        public const string ShareGamePromoPopupTitle = "Share Pirate Kings";
        public const string ShareGameAttackDamageTitle = "Direct hit!";
        public const string ShareGameAttackDamageText = "I just attacked an island in Pirate Kings!";
        public const string ShareGameAttackShieldTitle = "Blocked!";
        public const string ShareGameAttackShieldText = "My attack hit a shield in Pirate Kings!";
        public const string ShareGameStealTitle = "Treasure raided!";
    }

    public static class Shop
    {
        public const string SaleEnds = "Sale ends in";
        public const string SaleEnding = "Sale ending!";
        public const string EndingMark = "!";
    }

    public static class SimpleTextPopup
    {
        public const string AttackIslandChanged = "The island you attacked has changed.";
        public const string CoinAlreadyInserted = "A coin is already inserted.";
        public const string ConnectToStoreError = "Could not connect to the store.";
        public const string ConnectionFailure = "Connection failed. Please try again.";
        public const string FailedVideoWatch = "The video could not be played.";
        public const string GameConflictNameTemplate = "Continue as {0}?";
        public const string GameConflictStarsTemplate = "with {0} stars";
        public const string GamecenterLoginFailed = "Game Center login failed.";
        public const string GooglePlay = " Google Play";
        public const string GooglePlayUpperCase = "GOOGLE PLAY";
        public const string GotIncentiveReward = "You got {0} spins!";
        public const string NoCoins = "You have no slot coins.";
        public const string NotEnoughCash = "Not enough cash.";
        public const string NotEnoughCashAndIapNotWorking = "Not enough cash, and the store is unavailable.";
        public const string OrWaitMinutesFormat = "or wait {0:D2}:{1:D2}";
        public const string OutOfCashTheftText = "{0} stole {1} of your cash!";
        public const string PurchaseCashSuccess = "You bought {0} cash!";
        public const string PurchaseSpinsSuccess = "You bought {0} spins!";
        public const string PurchaseTokenSuccess = "You bought {0} slot coins!";
        public const string PurchaseFailure = "The purchase failed.";
        public const string PurchaseInitiated = "Purchase started...";
        public const string ServerError = "Server error. Please try again.";
        public const string SomeOne = "Someone";
        public const string TreasureChestUnavailable = "The treasure chest is not available yet.";
        public const string UnlockLevelFormat = "Unlocks at island {0}";
    }

    public static class SimpleWords
    {
        public const string Free = "FREE";
        public const string FullSpinBar = "Full";
        public const string CloseUpperCase = "CLOSE";
        public const string OkUpperCase = "OK";
        public const string ReCollectUpperCase = "COLLECT";
        public const string SpinUpperCase = "SPIN";
    }

    public static class SlotMachine
    {
        public const string BuyCoinsFormat = "Buy {0} coins";
        public const string InsertToken = "Insert a coin";
        public const string PullHandle = "Pull the handle";
        public const string SlotmachineText = "Slot Machine";
        public const string Spin = "Spin";
    }

    public static class SpinPromotionPopup
    {
        public const string GetSpinsBtnTxt = "GET SPINS";
        public const string OkBtnTxt = "OK";
        public const string NoVideosLineOne = "No more videos today.";
        public const string NoVideosLineTwo = "Come back tomorrow!";
        public const string VideoOfferLineOne = "Watch a video";
        public const string VideoOfferLineTwoTemplate = "and get {0} spin{1}!";
        public const string TimerTextTemplate = "{0:D2}:{1:D2}:{2:D2}";
        public const string TimerEndedText = "Offer ended";
    }
}
