using System.Linq;
using Xunit;
using Zalleren.Net2.CardDesigner;

namespace Zalleren.Net2.CardDesigner.Tests
{
    public class CardDesignerTests
    {
        static CardDesignerTests()
        {
            // The designer's statics (configuration, live data) come from MainHandler; data access
            // only needs a connection string to be set (nothing listens on 127.0.0.1 port 1).
            new MainHandler();
            DataAccess.Initialise("Data Source=127.0.0.1,1;Initial Catalog=Net2;Connect Timeout=1");
        }

        // A text item's own text comes from its content, so the tests change what it lets be set:
        // its font weight.
        private static TextItem NewText(bool bold)
        {
            var item = new TextItem();
            item.SetProperty(PropertyType.FontBold, bold.ToString());
            return item;
        }

        [Fact]
        public void TemplateSavedToXmlLoadsBackWithItsItems()
        {
            var doc = new CardDocument("Visitor");
            doc.LoadNewData(new TemplateType { Name = "Visitor", Horizontal = true, Width = 100, Height = 60 });
            var text = NewText(true);
            text.CardRef = doc.CardRef;
            doc.AddDisplayItem(text);

            var loaded = new CardDocument("Visitor");
            loaded.LoadDocumentFromXml(doc.SaveDocumentToXml(false));

            Assert.Equal(doc.GetDisplayItemsOnlyCards().Count, loaded.GetDisplayItemsOnlyCards().Count);
            var loadedText = loaded.GetDisplayItemsNoCards().Single();
            Assert.IsType<TextItem>(loadedText);
            Assert.Equal(bool.TrueString, loadedText.GetProperty(PropertyType.FontBold));
        }

        [Fact]
        public void LoadRejectsAnItemTypeThatIsNotACardItem()
        {
            var xml = "<CardItemData><DisplayItems><DisplayItem DisplayItemType=\"System.Object\" /></DisplayItems></CardItemData>";
            Assert.ThrowsAny<System.Exception>(() => new CardDocument("Bad").LoadDocumentFromXml(xml));
        }

        private static CardHandler NewHandler()
        {
            var handler = new CardHandler("Visitor");
            handler.SubscribeToCardEvent((s, a) => { });
            handler.SubscribeToMainEvent((s, a) => { });
            return handler;
        }

        [Fact]
        public void UndoRestoresThePreviousPropertyValueAndRedoReappliesIt()
        {
            var handler = NewHandler();
            var text = NewText(false);
            handler.AddItemToDocument(text);
            text.SetProperty(PropertyType.FontBold, bool.TrueString);

            handler.PanelEventHandler(PanelItemType.Undo, null);
            Assert.Equal(bool.FalseString, text.GetProperty(PropertyType.FontBold));

            handler.PanelEventHandler(PanelItemType.Redo, null);
            Assert.Equal(bool.TrueString, text.GetProperty(PropertyType.FontBold));
        }

        [Fact]
        public void AFailedSaveReachesTheCallerAndKeepsTheChanges()
        {
            // Nothing listens where the data access points, so the template cannot be saved.
            var handler = NewHandler();
            handler.AddItemToDocument(NewText(false));

            Assert.ThrowsAny<System.Exception>(() => handler.SaveDocument());
            Assert.True(handler.HasOutstandingChanges());
            // The upload of the designer's data files deletes each file once its save returns.
            Assert.ThrowsAny<System.Exception>(() => new DataAccess().SaveSetting("CardSize", "<CardSize />", false));
        }

        [Fact]
        public void UndoOfAnAddedItemRemovesItFromTheDocument()
        {
            var handler = NewHandler();
            var text = NewText(false);
            handler.AddItemToDocument(text);

            handler.PanelEventHandler(PanelItemType.Undo, null);

            Assert.DoesNotContain(text, handler.GetDocument().GetDisplayItems());
        }

        [Fact]
        public void ADeletedItemLeavesTheSelectionSoASecondDeleteRecordsNothing()
        {
            var handler = NewHandler();
            var text = NewText(false);
            handler.AddItemToDocument(text);
            handler.HandleItemSelection(text, CardEventType.SelectionMouse);

            handler.PanelEventHandler(PanelItemType.Delete, null);
            handler.PanelEventHandler(PanelItemType.Delete, null);
            handler.PanelEventHandler(PanelItemType.Undo, null);
            Assert.Single(handler.GetDocument().GetDisplayItems(), text);

            // The second undo takes back the add, not a second copy of the deletion.
            handler.PanelEventHandler(PanelItemType.Undo, null);
            Assert.DoesNotContain(text, handler.GetDocument().GetDisplayItems());
        }

        [Fact]
        public void ALockedItemKeepsItsValueAndRecordsNoUndoStep()
        {
            var handler = NewHandler();
            var text = NewText(false);
            handler.AddItemToDocument(text);
            text.SetProperty(PropertyType.Locked, bool.TrueString);
            text.SetProperty(PropertyType.FontBold, bool.TrueString);

            Assert.Equal(bool.FalseString, text.GetProperty(PropertyType.FontBold));
            handler.PanelEventHandler(PanelItemType.Undo, null);
            Assert.Equal(bool.FalseString, text.GetProperty(PropertyType.Locked));
        }

        [Fact]
        public void EachPropertyIsSavedOnce()
        {
            var doc = new CardDocument("Visitor");
            doc.LoadNewData(new TemplateType { Name = "Visitor", Horizontal = true, Width = 100, Height = 60 });
            var xml = new System.Xml.XmlDocument();
            xml.LoadXml(doc.SaveDocumentToXml(false));

            var names = xml.SelectNodes("//DisplayItem/Property").Cast<System.Xml.XmlElement>().Select(p => p.GetAttribute("PropertyName")).ToList();
            Assert.Equal(names.Distinct().Count(), names.Count);
        }

        [Fact]
        public void TheCardCannotBeMovedThroughItsProperties()
        {
            var card = new CardItem();
            Assert.False(card.CanSet(PropertyType.LocationX.ToString()));
            Assert.False(card.CanSet(PropertyType.ImageFill.ToString()));
        }
    }
}
