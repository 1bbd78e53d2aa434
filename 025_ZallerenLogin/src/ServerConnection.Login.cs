using System.Text;
using System.Windows.Forms;
using Zalleren.Net2.OemClientLibrary;
using Zalleren.Net2.Utils;

namespace Zalleren.Login
{
    /// <summary>
    /// The whole sign-on that LoginClass and OemClientLogin ask of a connection: choose the server,
    /// connect, log in, and hand back who logged in where.
    /// </summary>
    public partial class ServerConnection
    {
        /// <summary>
        /// The server comes from host, else the settings; the chooser is shown when asked for or
        /// when neither names one. False if no server was chosen or the login did not succeed.
        /// </summary>
        public bool ChooseAndLogInToServer(ref string connectionString, ref int userID, ref string operatorName, ref string host, bool forceBrowse, string appName)
        {
            if (!ChooseServer(ref host, forceBrowse))
            {
                return false;
            }
            Connect(host, appName);
            return LogIn(null, ref connectionString, ref userID, ref operatorName, ref host, appName);
        }

        /// <summary>
        /// The OEM sign-on: the operator picks a name and password in OemClientLogin, which
        /// authenticates an OemClient against the server's remoting channel.
        /// </summary>
        public bool ChooseAndLogInToServer(ref OemClient oemClient, ref int userID, ref string operatorName, ref string host, bool forceBrowse)
        {
            if (forceBrowse && !ChooseServer(ref host, true))
            {
                return false;
            }
            using (var login = new OemClientLogin())
            {
                if (login.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                oemClient = login.OemClient;
                userID = login.userID;
                host = login.host;
                return true;
            }
        }

        /// <summary>
        /// Signs on with a client session token; Logon falls back to its dialog when the server
        /// gives no answer to the token.
        /// </summary>
        public bool AuthenticateSingleSignOn(string clientSessionToken, ref string connectionString, ref int userID, ref string operatorName, ref string host, string appName)
        {
            if (!ChooseServer(ref host, false))
            {
                return false;
            }
            Connect(host, appName);
            return LogIn(clientSessionToken, ref connectionString, ref userID, ref operatorName, ref host, appName);
        }

        /// <summary>
        /// The two-pass XOR encoding that SocketConnection applies to its client data, here on the
        /// text as given (OemClientLogin's answer to the server's challenge).
        /// </summary>
        public static string Net2Encode(string text)
        {
            byte[] ba = Encoding.UTF8.GetBytes(text);
            byte keyLength = (byte)text.Length;
            byte firstByte = (byte)(keyLength * keyLength % 255);
            for (int i = 0; i < keyLength; i++)
            {
                byte x = (byte)(keyLength ^ ba[i]);
                x = i == 0 ? (byte)(firstByte ^ x) : (byte)(ba[i - 1] ^ (byte)(i ^ x));
                ba[i] = x;
            }
            if (keyLength > 1)
            {
                for (int i = keyLength - 1; i >= 0; i--)
                {
                    byte y = (byte)(keyLength ^ ba[i]);
                    y = i == keyLength - 1 ? (byte)(firstByte ^ y) : (byte)(ba[i + 1] ^ (byte)(i ^ y));
                    ba[i] = y;
                }
            }
            return Encoding.UTF8.GetString(ba);
        }

        private static bool ChooseServer(ref string host, bool forceBrowse)
        {
            if (string.IsNullOrEmpty(host))
            {
                host = Net2Settings.HostName;
            }
            if (!forceBrowse && !string.IsNullOrEmpty(host))
            {
                return true;
            }
            using (var chooser = new ServerChooser { StartPosition = FormStartPosition.CenterScreen })
            {
                if (chooser.ShowDialog() != DialogResult.OK || chooser.ServerName.Length == 0)
                {
                    return false;
                }
                host = chooser.ServerName;
                Net2Settings.HostName = host;
                return true;
            }
        }

        private bool LogIn(string clientSessionToken, ref string connectionString, ref int userID, ref string operatorName, ref string host, string appName)
        {
            int level;
            using (var logon = new Logon(this))
            {
                if (!logon.AttemptLogin(out userID, out operatorName, out level, appName, clientSessionToken))
                {
                    return false;
                }
            }
            connectionString = SQLConnectionString;
            host = _host;
            return true;
        }
    }
}
