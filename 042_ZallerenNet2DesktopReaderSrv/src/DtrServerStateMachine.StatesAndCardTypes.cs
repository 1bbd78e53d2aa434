using System.Collections.Generic;

namespace Zalleren.Net2.DesktopReaderSrv
{
    public partial class DtrServerStateMachine
    {
        /// <summary>
        /// States of the reader worker; a new machine starts Disconnected.
        /// </summary>
        private enum DtrServerState
        {
            Disconnected,
            DiscoverDtr,
            PollingForToken
        }

        /// <summary>
        /// Kinds of HITAG token told apart by DeriveHitagTokenNo.
        /// </summary>
        private enum ZallerenCardTypes
        {
            Net2,
            Zalleren
        }

        /// <summary>
        /// A token is Net2 when the first group of PAGE 5 + PAGE 4 maps to a digit through
        /// b2DPats; any other token is a Zalleren token.
        /// </summary>
        private static ZallerenCardTypes DeriveZallerenCardType(IDictionary<string, string> b2DPats, IDictionary<string, string> pageSet)
        {
            var pages4And5Bin = pageSet["PAGE 5"] + pageSet["PAGE 4"];
            return pages4And5Bin.Length >= 23 && b2DPats.ContainsKey(pages4And5Bin.Substring(0, 23))
                ? ZallerenCardTypes.Net2
                : ZallerenCardTypes.Zalleren;
        }

        /// <summary>
        /// The number of a Net2 token: every digit group of PAGE 5 + PAGE 4.
        /// </summary>
        private static int DeriveZallerenNo(IDictionary<string, string> b2DPats, IDictionary<string, string> pageSet)
        {
            return DeriveNet2No(pageSet["PAGE 5"] + pageSet["PAGE 4"], b2DPats);
        }
    }
}
