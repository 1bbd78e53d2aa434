/*
 * Asks for a card template to be printed for a user on a named printer.
 */
namespace Zalleren.APIData.Net2
{
    public class CardTemplatePrintDetail
    {
        public int UserID { get; set; }
        public int CardTemplateID { get; set; }
        public string PrinterName { get; set; }
    }
}
