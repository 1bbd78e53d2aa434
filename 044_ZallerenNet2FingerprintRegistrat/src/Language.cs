using System;
using System.Reflection;
using System.Windows.Forms;

using log4net;

using Zalleren.Net2.Language;

namespace Zalleren.Net2.FingerprintRegistration.Language
{
    public static class Language
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static string _versionString = string.Empty;

        public static string VersionString
        {
            get { return _versionString; }
            set { _versionString = value; }
        }
        /// <summary>
        /// Recursively sets the Text of the control and all its descendants from string ids stored
        /// in Tag.
        /// </summary>
        public static void LoadStringsFromTag(Control p)
        {
            if (p != null)
            {
                if (p.Tag != null)
                {
                    int stringId;
                    // Tags that do not parse as an integer leave Text unchanged.
                    if (int.TryParse(p.Tag.ToString(), out stringId))
                    {
                        p.Text = Lang.LoadString(stringId);
                    }
                }
            }
            foreach (Control c in p.Controls)
            {
                LoadStringsFromTag(c);
            }
        }

        /// <summary>
        /// Gets the text value of a string by its unique id. This method does not require 
        /// any handle or reference to the Language dll
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetText(int id)
        {
            string text = Lang.LoadString(id);
            // A missing id is logged at Info level and returned as an empty string, so callers
            // never receive null.
            if (text == null)
            {
                _logger.Info(string.Format("Fault Code:{0}", id));
                return string.Empty;
            }
            return text;
        }

        /// <summary>
        /// Gets the text for a string with id. Replaces any tokens of the type {1},
        /// {2},{3}... with the corresponding argument in the list of arguments passed in.
        /// This method does not require 
        /// any handle or reference to the Language dll
        /// </summary>
        /// <param name="id"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string GetTextParams(int id, params object[] args)
        {
            string text = Lang.LoadString(id.ToString());
            if (!string.IsNullOrEmpty(text))
            {
                // Placeholders are 1-based: args[0] replaces {1}. For example, "{1} of {2}" with
                // (3, 5) gives "3 of 5". A null or empty lookup result is returned unchanged.
                for (int i = 0; i < args.Length; i++)
                {
                    text = text.Replace(string.Format("{{{0}}}", i + 1), args[i].ToString());
                }
            }
            return text;
        }
    }
}
