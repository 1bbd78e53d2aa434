/*
 * Payload for the subscriber's token read EventHandler, carrying the token number, Wiegand number
 * and token type as the publisher reported them. The constructor's three arguments map in order
 * onto the three properties, and only the constructor sets them, so handlers see fixed values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Zalleren.Net2.DesktopReaderClient
{
    [ComVisible(false)]
    [SuppressMessage("Microsoft.StyleCop.CSharp.SpacingRules", "SA1013:ClosingGenericBracketsMustBeSpacedCorrectly", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.NamingRules", "SA1309:FieldNamesMustNotBeginWithUnderscore", Justification = "Reviewed. Suppression is OK here.")]
    public class TokenReadEventargs : EventArgs
    {
        #region Properties

        public int TokenNo { get; private set; }

        public int WiegandNo { get; private set; }

        public short TokenType { get; private set; }

        #endregion

        #region Constructors

        public TokenReadEventargs(int tokNo, int WNo, short tokenType)
        {
            TokenNo = tokNo;
            WiegandNo = WNo;
            TokenType = tokenType;
        }

        #endregion
    }
}
