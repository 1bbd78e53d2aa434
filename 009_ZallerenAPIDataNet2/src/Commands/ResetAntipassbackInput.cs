namespace Zalleren.APIData.Net2.Commands
{
    /// <summary>
    /// Carries the id of the user whose antipassback state gets reset.
    /// </summary>
    public class ResetAntipassbackInput : CommandInput
    {
        public int UserId { get; set; }
    }
}
