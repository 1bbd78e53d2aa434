using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Zalleren.Net2.Language
{
    /// <summary>
    /// Loads text from the string table (<see cref="StringTable"/>) by numeric id or by key, and
    /// holds the culture the program runs in. An id or key with no text in the table comes back
    /// as text itself, so a caller never gets null.
    /// </summary>
    public static class Lang
    {
        private static CultureInfo _culture;

        private const int EnglishLcid = 2057;

        public static string LoadString(int id)
        {
            return LoadString(id.ToString(CultureInfo.InvariantCulture));
        }

        public static string LoadString(string key)
        {
            string text;
            return key != null && StringTable.Texts.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>Ids named by an enum (StringId, ClientMessages, ID_NAME) are looked up by member name.</summary>
        public static string LoadString(Enum id)
        {
            return LoadString(id.ToString());
        }

        public static string LoadStringParam(int id, params object[] args)
        {
            return LoadStringParam(id.ToString(CultureInfo.InvariantCulture), args);
        }

        public static string LoadStringParam(Enum id, params object[] args)
        {
            return LoadStringParam(id.ToString(), args);
        }

        /// <summary>
        /// Fills the {0}, {1}, ... placeholders of the text with args. Without args the text is
        /// returned as it stands, for callers that format it themselves (log format strings).
        /// </summary>
        public static string LoadStringParam(string key, params object[] args)
        {
            var text = LoadString(key);
            if (text == null || args == null || args.Length == 0)
            {
                return text;
            }

            return string.Format(GetCulture(), text, args);
        }

        /// <summary>
        /// Sets the Text of the control and of every control below it whose Tag holds a string id
        /// or key.
        /// </summary>
        public static void LoadStrings(Control control)
        {
            var tag = control.Tag?.ToString();
            if (!string.IsNullOrEmpty(tag))
            {
                control.Text = LoadString(tag);
            }

            foreach (Control child in control.Controls)
            {
                LoadStrings(child);
            }
        }

        /// <summary>The culture set by SetCulture or SetLanguage; until then the thread's UI culture.</summary>
        public static CultureInfo GetCulture()
        {
            return _culture ?? Thread.CurrentThread.CurrentUICulture;
        }

        public static void SetCulture(string cultureName)
        {
            _culture = new CultureInfo(cultureName);
        }

        /// <summary>
        /// The members of <see cref="Net2Languages"/> are Windows locale ids, but for English (0);
        /// English and a value that is not a member give the en-GB culture.
        /// </summary>
        public static CultureInfo GetCultureInfoFromLanguage(Net2Languages language)
        {
            if (!Enum.IsDefined(typeof(Net2Languages), language) || language == Net2Languages.LangEnglish)
            {
                return new CultureInfo(EnglishLcid);
            }

            return new CultureInfo((int)language);
        }

        public static Net2Languages GetLanguage()
        {
            var lcid = GetCulture().LCID;
            return lcid == EnglishLcid ? Net2Languages.LangEnglish : (Net2Languages)lcid;
        }

        public static void SetLanguage(Net2Languages language)
        {
            SetCulture(GetCultureInfoFromLanguage(language).Name);
        }

        /// <summary>Texts of the roll-call report, by key.</summary>
        public static class RollCall
        {
            public static string NoCardsFound_Description => LoadString(nameof(NoCardsFound_Description));
        }
    }
}
