/*
 * Turns a Net2 language id into its culture name, such as a language tag, and rejects ids that
 * match no Net2Languages member.
 */
using System;
using Zalleren.APIData.Net2.Net2Server.LanguageService.Contract;
using Zalleren.Net2.Language;

namespace Zalleren.APIData.Net2.Net2Server.Adapters
{
    public class LanguageAdapter : ILanguageService
    {
        public string GetLanguageTagFromNet2LanguageId(int languageId)
        {
            // Enum.GetName gives null for an integer with no matching member, so undefined ids are
            // rejected before the cast.
            if (string.IsNullOrEmpty(Enum.GetName(typeof(Net2Languages), languageId)))
            {
                throw new ArgumentException("The specified language is not a valid net2 language.", nameof(languageId));
            }

            return Lang.GetCultureInfoFromLanguage((Net2Languages)languageId).Name;
        }
    }
}
