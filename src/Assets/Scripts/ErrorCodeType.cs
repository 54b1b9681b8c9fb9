public enum ErrorCodeType
{
    OK,
    InvalidRequest,
    SessionExpired,
    OutOfSpins,
    PurchaseCancelled,
    NameContainsSwearWord,
    NameAlreadyInUse,
    OldGameClient,
    OldGameServer,
    FBTokenInvalid,
    AttemptToFBConnectOnNewUser,
    Backoff,
    CommandNotReceived,
    NotEnoughCash
}
