/*
 * Names fixed SQL error numbers as constants, so handlers can match a caught error's number by
 * name rather than bare integer.
 */
namespace Zalleren.Data.SqlClient
{
    public static class SqlExceptionErrorNumber
    {
        public const int LOGINERROR           = 233;
        public const int LOGINFAILED          = 18456;
        public const int INCORRECTSYNTAX      = 156;
        public const int TIMEOUT              = -2;
        public const int FOREIGNKEYVIOLATION  = 547;
    }
}
