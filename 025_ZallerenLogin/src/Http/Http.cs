// Logon names this namespace but uses nothing from it.
namespace Zalleren.Login.Http
{
}
