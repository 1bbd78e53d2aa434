namespace Zalleren.Net2.Comms.Encryption.Shared
{
    /// <summary>
    /// Commands sent under Tags.Command by the login client's MFA screen (part 025).
    /// </summary>
    public enum MessageType
    {
        GenerateMFA,
        GetTOTPSecret
    }
}
