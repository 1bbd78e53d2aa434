/*
 * Looks up localized strings by numeric resource id through Lang, and falls back to text supplied
 * by the caller when a lookup returns null or empty. LoadStringsFromTag walks a control tree and
 * replaces each control's Text with the string named by its numeric Tag. The GetText overloads
 * serve code that builds messages directly, and they log each failed lookup.
 */
using log4net;
using Zalleren.Net2.Language;
using System.Reflection;
using System.Windows.Forms;

namespace Zalleren.LogCollector
{
    public static class Language
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Recursively goes through controls, and uses the tag to get language string to set text
        /// Tag is a string containing the language resource id
        /// </summary>
        public static void LoadStringsFromTag(Control control)
        {
            if (control != null)
            {
                if (control.Tag != null)
                {
                    string tag = control.Tag.ToString();
                    int languageId = 0;
                    // Tags that are not integers, such as "abc", are skipped, and an empty lookup
                    // leaves the designer text unchanged.
                    if (int.TryParse(tag, out languageId))
                    {
                        var text = Lang.LoadString(languageId);
                        if (!string.IsNullOrEmpty(text))
                        {
                            control.Text = text;
                        }
                    }
                }
            }
            foreach (Control childControl in control.Controls)
            {
                LoadStringsFromTag(childControl);
            }
        }

        public static string GetText(int id, string defaultText)
        {
            var ret = Lang.LoadString(id);
            if (string.IsNullOrEmpty(ret))
            {
                _logger.InfoFormat("GetText({0}) failed", id);
                return defaultText;
            }

            return ret;
        }

        public static string GetText(int id, string defaultText, params object[] args)
        {
            var ret = Lang.LoadStringParam(id, args);
            if (string.IsNullOrEmpty(ret))
            {
                _logger.InfoFormat("GetText({0}) failed", id);
                // The fallback is formatted with the same args, so "Saving {0}" with "a.zip" gives
                // "Saving a.zip".
                return string.Format(defaultText, args);
            }

            return ret;
        }
    }
}
