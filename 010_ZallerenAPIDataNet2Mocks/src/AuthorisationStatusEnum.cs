namespace Zalleren.APIData.Net2.Mocks
{
    /// <summary>
    /// Outcome of an authorisation held by the mock data store.
    /// </summary>
    public enum AuthorisationStatusEnum
    {
        Succeeded
    }
}
