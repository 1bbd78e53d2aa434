/*
 * Turns string-table ids into localized text through Lang.LoadString, logging and returning an
 * empty string when an entry is missing or empty. GetTooltipInfo builds DotNetBar tooltips from
 * header and body ids plus the assigned shortcuts. LoadStringsFromTag walks a control tree and
 * sets each control's Text from a numeric Tag.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using log4net;
using Zalleren.Net2.Language;

namespace Zalleren.ApplicationShared {
    public static class Language {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string _versionString = string.Empty;

        public static string VersionString {
            get { return _versionString; }
            set { _versionString = value; }
        }

        /// <summary>
        /// Ids are objects parsed via ToString, so a boxed int or numeric string works, while null
        /// or non-numeric ids leave that part empty. Shortcuts are tab-joined and appended to the
        /// header, so two shortcuts A and B give header + " (A\tB)".
        /// </summary>
        public static SuperTooltipInfo GetTooltipInfo(object bodyId, object headerId, ShortcutsCollection coll) {
            var header = string.Empty;
            var hotkeys = string.Empty;
            var body = string.Empty;

            if (coll != null) {
                foreach (eShortcut hotkey in coll) {
                    if (!hotkeys.Length.Equals(0))
                        hotkeys += "\t";
                    hotkeys += hotkey;
                }

                if (!hotkeys.Length.Equals(0)) {
                    hotkeys = " (" + hotkeys + ")";
                }
            }

            var headerTextId = 0;
            if ((headerId != null) && int.TryParse(headerId.ToString(), out headerTextId)) {
                header = GetText(headerTextId);
            }

            int bodyTextId = 0;
            if ((bodyId != null) && int.TryParse(bodyId.ToString(), out bodyTextId)) {
                body = GetText(bodyTextId);
            }

            return new SuperTooltipInfo(header + hotkeys, null, body, null, null, eTooltipColor.Gray);
        }

        /// <summary>
        /// This calls Lang.LoadString directly rather than GetText, so a missing id is not logged
        /// and whatever the lookup returns is assigned to Text.
        /// </summary>
        public static void LoadStringsFromTag(Control p) {
            if (p != null) {
                if (p.Tag != null) {
                    var tag = p.Tag.ToString();
                    int textId = 0;
                    if (int.TryParse(tag, out textId)) {
                        p.Text = Lang.LoadString(textId);
                    }
                }
            }

            if (p == null)
                return;

            // Recursion is depth-first through every nested container, so one call on a form
            // localizes all its descendants.
            foreach (Control control in p.Controls) {
                LoadStringsFromTag(control);
            }
        }

        public static string GetText(int id) {
            var text = Lang.LoadString(id);
            // An empty entry counts the same as a missing one, so callers always get a non-null
            // string.
            if (string.IsNullOrEmpty(text)) {
                _logger.InfoFormat("TextId niet gevonden: {0}", id);
                return string.Empty;
            }

            return text;
        }

        /// <summary>Text by string-table key, with the same empty-entry handling as the numeric id.</summary>
        public static string GetText(string key) {
            var text = Lang.LoadString(key);
            if (string.IsNullOrEmpty(text)) {
                _logger.InfoFormat("TextId niet gevonden: {0}", key);
                return string.Empty;
            }

            return text;
        }

        public static string GetText(uint id) {
            // The unchecked cast makes ids above int.MaxValue negative.
            return GetText((int)id);
        }

        /// <summary>An enum whose values are string-table ids (for example the card designer's PropertyType).</summary>
        public static string GetText(Enum id) {
            // Convert.ToInt32 uses the enum's underlying value and throws OverflowException when
            // that value does not fit in an int.
            return GetText(Convert.ToInt32(id));
        }
    }
}
