namespace Zalleren.APIData.Net2
{
    /// <summary>
    /// Tells the data services who is making the current request.
    /// </summary>
    public interface ICurrentPrincipalService
    {
        int? GetUserId();

        string GetClientId();
    }
}
