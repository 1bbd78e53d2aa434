/*
 * Holds the SQL that lists every card template, sorted by name.
 */
namespace Zalleren.APIData.Net2.Net2Server.Sql
{
    public class CardPrinting
    {
        public CardPrinting()
        {
        }

        public static readonly string GetCardTemplates = @"SELECT * FROM [dbo].[CardTemplates] ORDER BY TemplateName";
    }
}
