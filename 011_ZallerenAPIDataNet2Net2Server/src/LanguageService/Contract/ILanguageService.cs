namespace Zalleren.APIData.Net2.Net2Server.LanguageService.Contract
{
    /// <summary>
    /// Turns a Net2 language id into a culture tag such as "en-GB".
    /// </summary>
    public interface ILanguageService
    {
        string GetLanguageTagFromNet2LanguageId(int languageId);
    }
}
