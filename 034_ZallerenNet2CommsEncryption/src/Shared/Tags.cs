namespace Zalleren.Net2.Comms.Encryption.Shared
{
    /// <summary>
    /// Element names of the client/server messages that the login client's MFA screen (part 025)
    /// reads and writes. The real names are not in the source: each is its own name.
    /// </summary>
    public static class Tags
    {
        public const string Command = nameof(Command);
        public const string UserId = nameof(UserId);
        public const string ChallengeToken = nameof(ChallengeToken);
        public const string MFTType = nameof(MFTType);
        public const string QRCode = nameof(QRCode);
        public const string ResponseString = nameof(ResponseString);
        public const string IsFirstTimeAppAuth = nameof(IsFirstTimeAppAuth);
        public const string LockedOut = nameof(LockedOut);
    }
}
