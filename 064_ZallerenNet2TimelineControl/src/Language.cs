/*
 * Static helpers that fetch localised text from Zalleren.Net2.Language.Lang by numeric or string
 * id, returning an empty string and logging at Info level when a lookup yields null.
 * LoadStringsFromTag walks a control tree and replaces the text of each control whose Tag holds an
 * integer.
 */
using System;
using System.Reflection;
using log4net;
using System.Windows.Forms;

namespace Zalleren.Net2.Timeline.Control
{
    public static class Language
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string _versionString = string.Empty;

        #region "properties"
        public static string VersionString
        {
            get { return _versionString; }
            set { _versionString = value; }
        }

        #endregion

        #region "methods"
        /// <summary>
        /// Depth-first recursion: a control's Text is replaced only when its Tag parses as an
        /// Int32, but its children are visited whatever its Tag holds.
        /// </summary>
        public static void LoadStringsFromTag(System.Windows.Forms.Control control)
        {
            if (control != null)
            {
                if (control.Tag != null)
                {
                    int retVal;
                    if (Int32.TryParse(control.Tag.ToString(), out retVal))
                    {
                        control.Text = Zalleren.Net2.Language.Lang.LoadString(retVal);
                    }
                }
            }

            foreach (System.Windows.Forms.Control c in control.Controls)
            {
                LoadStringsFromTag(c);
            }
        }

        /// <summary>
        /// A missing id yields an empty string rather than null, so callers can display or
        /// concatenate the result directly; the miss is only logged.
        /// </summary>
        public static string GetText(int id)
        {
            string errMsg;

            string description = Zalleren.Net2.Language.Lang.LoadString(id);
            if (description == null)
            {
                errMsg = string.Format("Language string {0} not found", id);
                _logger.Info(errMsg);
                return string.Empty;
            }
            else
            {
                return description;
            }
        }

        /// <summary>
        /// The same for a string key, as the timeline's own texts are named.
        /// </summary>
        public static string GetText(string key)
        {
            string description = Zalleren.Net2.Language.Lang.LoadString(key);
            if (description == null)
            {
                _logger.Info(string.Format("Language string {0} not found", key));
                return string.Empty;
            }

            return description;
        }
        #endregion
    }
}
