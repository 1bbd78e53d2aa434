/*
 * Holds a credentials string, set through the property or SetCredentials, and returns
 * authentication success as a bool.
 */
namespace Zalleren.Services.Notifications.Interfaces
{
    public interface IServiceAuthentication
    {
        string Credentials { get; set; }
        void SetCredentials(string credentials);
        bool AuthenticateAsync();
    }
}
