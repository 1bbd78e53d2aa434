/*
 * Lists card templates from SQL and prints a card by starting the external Net2CardSpooler.exe
 * process. PrintCardTemplate calls PrintNet2CardTemplate. That method reads the spooler timeout
 * and install folder from the SOFTWARE\Net2 registry key. It builds a command line of card id,
 * user id, the encrypted connection string and an optional quoted printer name, then runs the
 * spooler and waits for it. Any text the spooler writes to standard output is treated as an error
 * message and raised as an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Zalleren.APIData.Net2.Net2Server.LocalApiInterfaces;
using Zalleren.Data.SqlClient;
using Zalleren.Net2.Utils;

namespace Zalleren.APIData.Net2.Net2Server
{
    public class Net2ServerCardPriningService : ICardPrintingService
    {
        private readonly ICurrentPrincipalService _currentPrincipal;
        private readonly ISqlClient _sqlClient;
        private readonly CancellationToken _abortToken;

        public Net2ServerCardPriningService(ISqlClient sqlClient, CancellationToken abortToken,
            ICurrentPrincipalService currentPrincipal)
        {
            _currentPrincipal = currentPrincipal;
            _sqlClient = sqlClient;
            _abortToken = abortToken;
        }

        public async Task<IEnumerable<CardTemplate>> ViewCardTemplatesAsync()
            => await _sqlClient.GetCollectionAsync<CardTemplate>(Sql.CardPrinting.GetCardTemplates, _abortToken);

        public void PrintCardTemplate(int userId, int cardId, string printer)
        {
            if (!PrintNet2CardTemplate(userId, cardId, printer))
            {
                throw new Exception();
            }
        }

        private bool PrintNet2CardTemplate(int userId, int cardId, string printer)
        {
            bool result = false;
            Process spooler = null;
            try
            {
                var connstring = Net2Encryption.RijndaelEncrypt(DataProvider.ConnectionString);
                int timeout = RegistryFunctions.ReadIntFromRegistry(RegistryFunctions.GetRegistryKey(@"SOFTWARE\Net2"), "CardSpoolerTimeout");
                // A zero read from CardSpoolerTimeout falls back to 10000, which WaitForExit below
                // takes as milliseconds.
                if(timeout == 0)
                {
                    timeout = 10000;
                }
                var install = RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey(@"SOFTWARE\Net2"), "InstallFolder") + @"\CardSpoolerLocal\";
                var spoolerPath = Path.Combine(install, "Net2CardSpooler.exe");
                var psi = new ProcessStartInfo(spoolerPath);
                if (!File.Exists(spoolerPath))
                {
                    throw new Exception(string.Format("{0} not found in location {1}", "Net2CardSpooler.exe", install));
                }

                if (string.IsNullOrEmpty(printer))
                {
                    // The arguments go in this order: card id, user id, encrypted connection
                    // string. The printer name is appended only when one is given.
                    psi.Arguments = string.Format("{0} {1} {2}", cardId, userId, connstring);
                }
                else
                {
                    // The printer name may contain spaces or quotes, so QuoteArgument turns it
                    // into a single quoted argument.
                    psi.Arguments = string.Format("{0} {1} {2} {3}", cardId, userId, connstring, QuoteArgument(printer));
                }
                psi.RedirectStandardOutput = true;
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.ErrorDialog = false;

                // The work runs on a pool thread, but GetAwaiter().GetResult() blocks the caller
                // until it finishes. It rethrows any exception from inside the lambda directly,
                // not wrapped in an AggregateException.
                Task.Run(() =>
                {
                    spooler = Process.Start(psi);
                    // Standard output is drained while waiting, so the spooler cannot block on a full pipe.
                    var outputTask = spooler.StandardOutput.ReadToEndAsync();

                    if (!spooler.HasExited)
                    {
                        //wait till completed or we hit the timeout.
                        spooler.WaitForExit(timeout);
                        var output = spooler.StandardOutput;
                        if (output != null)
                        {
                            // Result blocks until the spooler's output stream closes. Any
                            // non-empty trimmed text is taken as the spooler's error message.
                            var err = outputTask.Result.Trim();
                            if (!string.IsNullOrEmpty(err))
                            {
                                throw new Exception(err);
                            }
                            result = true;
                        }
                    }
                    else
                    {
                        throw new Exception(string.Format("The {0} has exited inexplicably leaving no errors", "Net2CardSpooler.exe"));
                    }
                }).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // spooler is assigned inside the lambda, so it stays null if Process.Start was
                // never reached.
                if (spooler != null)
                {
                    spooler.Dispose();
                }
            }

            result = true;
            return result;
        }

        private static string QuoteArgument(string value)
        {
            // Backslashes before a double quote are doubled and the quote is escaped, so Lab "A"
            // becomes Lab \"A\". The second pass doubles trailing backslashes, so \\srv\p\ ends as
            // \\srv\p\\ and cannot escape the closing quote added below.
            var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }
    }

    public class CardTemplate : DataItem<int?>
    {
        public override int? Id { get; set; }

        public string Name { get; set; }

        public string Template { get; set; }
    }
}
