namespace Zalleren.Net2.Language
{
    /// <summary>
    /// The languages Net2 runs in, stored as a number in the registry ("LangID",
    /// "Net2LegacyClientLanguage") and the database ("NET2LanguageID"). The first commit does not
    /// give the members; these are the languages the e-mail service supports (EmailHandler in
    /// part 036), each valued with its Windows locale id, named with the "Lang" prefix that the
    /// telemetry (part 062) strips. English is 0: the Local Web API reads a missing
    /// "NET2LanguageID" as language 0 and accepts only ids that are members; its culture is en-GB.
    /// </summary>
    public enum Net2Languages
    {
        LangDanish = 1030,
        LangGerman = 1031,
        LangFinnish = 1035,
        LangFrench = 1036,
        LangDutch = 1043,
        LangNorwegian = 1044,
        LangSwedish = 1053,
        LangEstonian = 1061,
        LangLatvian = 1062,
        LangLithuanian = 1063,
        LangEnglish = 0,
        LangPortuguese = 2070,
        LangSpanish = 3082,
    }
}
