/*
 * Email builder contract; it adds nothing to IBuilder's shared members.
 */
namespace Zalleren.Services.Notifications.Interfaces
{
    public interface IEmailBuilder : IBuilder
    {
    }
}
