using System.Resources;

namespace Zalleren.CustomAction
{
    /// <summary>
    /// The installer's translation tables (the texts of the custom action forms, by number) are not
    /// in the source: the set returned gives each id back as its own text.
    /// </summary>
    public static class LanguageHelper
    {
        public static ResourceSet GetCurrentLanguageTranslations(string installLocation)
        {
            return new IdResourceSet();
        }

        private sealed class IdResourceSet : ResourceSet
        {
            public override string GetString(string name)
            {
                return name;
            }

            public override string GetString(string name, bool ignoreCase)
            {
                return name;
            }
        }
    }
}
