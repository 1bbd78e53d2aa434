using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalleren.Tests.Shared;
using DotNetBar = DevComponents.DotNetBar;

// The designer keeps its configuration and data access in statics: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zalleren.Net2.CardDesigner.Tests
{
    /// <summary>
    /// The designer as MainComponentObject wires it (office menu, card menu bar, pages, toolbox,
    /// status bar and MainHandler), on the SQL Server stand-in, driven through its menus.
    /// </summary>
    public class DesignerWiringTests : IDisposable
    {
        private readonly SqlRelay _sql = new SqlRelay();
        private readonly MainComponentObject _designer;

        public DesignerWiringTests()
        {
            _designer = new MainComponentObject(_sql.ConnectionString);
        }

        public void Dispose()
        {
            _designer.Dispose();
            _sql.Dispose();
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Click(object item)
        {
            item.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(EventArgs) }, null)
                .Invoke(item, new object[] { EventArgs.Empty });
        }

        private DotNetBar.ButtonItem OfficeItem(string name)
        {
            return Find((DotNetBar.BaseItem)_designer.GetOfficeControl(), name) as DotNetBar.ButtonItem;
        }

        private static DotNetBar.BaseItem Find(DotNetBar.BaseItem item, string name)
        {
            if (item.Name == name)
                return item;
            return item.SubItems.Cast<DotNetBar.BaseItem>().Select(sub => Find(sub, name)).FirstOrDefault(found => found != null);
        }

        /// <summary>Opens a popup of the office menu and gives back the control it shows.</summary>
        private T OpenPopup<T>(string name) where T : Control
        {
            var item = OfficeItem(name);
            typeof(DotNetBar.ButtonItem).GetMethod("RaisePopupOpen", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, null);
            return (T)((DotNetBar.ControlContainerItem)item.SubItems[0]).Control;
        }

        private DotNetBar.TabControl Pages => (DotNetBar.TabControl)Field(Field(_designer, "_pageControl"), "PageController");

        private Hashtable Cards => (Hashtable)Field(Field(_designer, "_mainHandler"), "_cardHandlers");

        private CardHandler ActiveCard => (CardHandler)Cards[Field(Field(_designer, "_mainHandler"), "_activeCardName")];

        private void NewTemplate(string name)
        {
            var form = OpenPopup<NewTemplate>("cmdNew");
            ((TextBox)Field(form, "txtTemplateName")).Text = name;
            Click(Field(form, "cmdOk"));
        }

        private TextItem AddSelectedText()
        {
            var text = new TextItem();
            ActiveCard.AddItemToDocument(text);
            ActiveCard.HandleItemSelection(text, CardEventType.SelectionMouse);
            return text;
        }

        [Fact]
        public void StartupInitialisesTheToolboxAndTheStatusBar()
        {
            Assert.True(_sql.Sent("CardContentFields"));
            Assert.Equal(100, ((DotNetBar.SliderItem)Field(Field(_designer, "_statusBar"), "siScale")).Maximum);
        }

        [Fact]
        public void NewTemplateOpensItsCardInATabAndMakesItActive()
        {
            NewTemplate("Visitor");

            Assert.Equal("Visitor", Pages.SelectedTab.Text);
            Assert.Equal("Visitor", ActiveCard.GetDocument().Name);
        }

        [Fact]
        public void OpeningATemplateFromTheListLoadsItByNameFromTheDatabase()
        {
            var list = OpenPopup<TemplateList>("cmdTemplateList");
            var table = new DataTable();
            table.Columns.Add(DataAccess.CARD_TEMPLATE_ID_FIELD, typeof(int));
            table.Columns.Add(DataAccess.CARD_TEMPLATE_NAME_FIELD);
            table.Rows.Add(7, "Contractor");
            var listBox = (ListBox)Field(list, "listTemplate");
            listBox.BindingContext = new BindingContext();
            listBox.DataSource = table;
            listBox.SelectedIndex = 0;

            Click(Field(list, "cmdOk"));

            Assert.True(_sql.Sent("select TemplateValue from PredefinedCardTemplate where TemplateName"));
            Assert.True(_sql.Sent("Contractor"));
        }

        [Fact]
        public void TheTemplateListShowsThePreviewOfTheFirstTemplateWhenItLoads()
        {
            NewTemplate("Visitor");
            AddSelectedText();
            _sql.Answer("FROM dbo.PredefinedCardTemplate", SqlRelay.ResultSet(new[] { "CardId", "TemplateName" }, new[] { new object[] { 7, "Visitor" } }));
            _sql.Answer("select TemplateValue", SqlRelay.ResultSet(new[] { "TemplateValue" }, new[] { new object[] { ActiveCard.GetDocument().SaveDocumentToXml(false) } }));
            var list = OpenPopup<TemplateList>("cmdTemplateList");
            list.BindingContext = new BindingContext();

            typeof(UserControl).GetMethod("OnLoad", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });

            Assert.NotNull(((PictureBox)Field(list, "picPreview")).Image);
        }

        [Fact]
        public void ChangingTheTemplateListSelectionReleasesThePreviousPreview()
        {
            NewTemplate("Visitor");
            AddSelectedText();
            _sql.Answer("FROM dbo.PredefinedCardTemplate", SqlRelay.ResultSet(new[] { "CardId", "TemplateName" }, new[] { new object[] { 7, "Visitor" }, new object[] { 8, "Contractor" } }));
            _sql.Answer("select TemplateValue", SqlRelay.ResultSet(new[] { "TemplateValue" }, new[] { new object[] { ActiveCard.GetDocument().SaveDocumentToXml(false) } }));
            var list = OpenPopup<TemplateList>("cmdTemplateList");
            list.BindingContext = new BindingContext();
            typeof(UserControl).GetMethod("OnLoad", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
            var preview = (PictureBox)Field(list, "picPreview");
            var first = preview.Image;

            ((ListBox)Field(list, "listTemplate")).SelectedIndex = 1;

            Assert.NotSame(first, preview.Image);
            Assert.Throws<ArgumentException>(() => first.Width);
        }

        [Fact]
        public void SaveStoresTheActiveTemplateUnderItsName()
        {
            NewTemplate("Visitor");
            AddSelectedText();

            Click(OfficeItem("cmdSave"));

            Assert.True(_sql.Sent("pda_SavePredefinedCardTemplate"));
            Assert.True(_sql.Sent("Visitor"));
            Assert.False(ActiveCard.HasOutstandingChanges());
        }

        [Fact]
        public void SaveAsRenamesTheCardAndItsTabAndStoresItUnderTheNewName()
        {
            NewTemplate("Visitor");
            var form = OpenPopup<SaveAsTemplate>("cmdSaveAs");
            ((TextBox)Field(form, "txtTemplateName")).Text = "Contractor";

            Click(Field(form, "cmdOk"));

            Assert.Equal("Contractor", Pages.SelectedTab.Text);
            Assert.Equal("Contractor", ActiveCard.GetDocument().Name);
            Assert.True(_sql.Sent("Contractor"));
        }

        [Fact]
        public void PrintPrintsTheActiveCardAtPrintScale()
        {
            NewTemplate("Visitor");

            Click(OfficeItem("cmdPrint"));

            // The card's visual sets the card to its print scale (8) before printing and restores it
            // after; no printer is installed here, so the job stops in between.
            Assert.Equal(8f, ActiveCard.GetZoomScale());
        }

        [Fact]
        public void PrintPreviewShowsTheActiveCardInAPreviewDialog()
        {
            NewTemplate("Visitor");
            bool previewShown = false;
            // The preview is modal (with Mono's printing progress and message boxes over it): the
            // timer notes it and closes what is open.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                previewShown |= Application.OpenForms.OfType<PrintPreviewDialog>().Any();
                foreach (var form in Application.OpenForms.Cast<Form>().Reverse().ToList())
                    form.Close();
            };
            timer.Start();

            Click(OfficeItem("cmdPrintPreview"));
            timer.Dispose();

            Assert.True(previewShown);
        }

        [Fact]
        public void CloseClosesOnlyTheActiveCard()
        {
            NewTemplate("Visitor");
            NewTemplate("Contractor");

            Click(OfficeItem("cmdClose"));

            Assert.Equal(new[] { "Visitor" }, Pages.Tabs.Cast<DotNetBar.TabItem>().Select(t => t.Text));
            Assert.Equal(1, Cards.Count);
        }

        [Fact]
        public void ExitClosesEveryCardAndAsksTheHostToExit()
        {
            bool exitAsked = false;
            _designer.SubscribeToCloseEvent((s, e) => exitAsked = true);
            NewTemplate("Visitor");
            NewTemplate("Contractor");

            Click(OfficeItem("cmdExit"));

            Assert.True(exitAsked);
            Assert.Equal(0, Pages.Tabs.Count);
            Assert.Equal(0, Cards.Count);
        }

        private object CardMenu => Field(_designer, "_cardMenuBar");

        private ArrayList Clipboard => (ArrayList)Field(Field(_designer, "_mainHandler"), "_clipboard");

        /// <summary>Adds a text item and selects it as a click on it in the card does.</summary>
        private TextItem AddClickedText()
        {
            var text = new TextItem();
            ActiveCard.AddItemToDocument(text);
            ActiveCard.EventFromVisual_Handler(text, new CardEventArgs(CardEventType.SingleSelectItem));
            return text;
        }

        [Theory]
        [InlineData("_sendToBackButton", 1)]
        [InlineData("_sendToFrontButton", 3)]
        public void CardMenuLayerCommandsMoveTheSelectedItemButKeepItAboveTheCard(string button, int place)
        {
            NewTemplate("Visitor");
            ActiveCard.AddItemToDocument(new TextItem());
            var text = AddClickedText();
            ActiveCard.AddItemToDocument(new TextItem());

            Click(Field(CardMenu, button));

            Assert.Equal(place, ActiveCard.GetDocument().GetDisplayItems().IndexOf(text));
        }

        [Theory]
        [InlineData("_cutButton", false, 1)]
        [InlineData("_copyButton", true, 1)]
        [InlineData("_deleteButton", false, 0)]
        public void CardMenuEditCommandsActOnTheClickedItem(string button, bool staysOnCard, int onClipboard)
        {
            NewTemplate("Visitor");
            var text = AddClickedText();

            Click(Field(CardMenu, button));

            Assert.Equal(staysOnCard, ActiveCard.GetDocument().GetDisplayItems().Contains(text));
            Assert.Equal(onClipboard, Clipboard.Count);
        }

        [Fact]
        public void TheCardItselfIsNeitherCutNorDeleted()
        {
            NewTemplate("Visitor");
            var card = ActiveCard.GetDocument().GetDisplayItemsOnlyCards()[0];
            ActiveCard.EventFromVisual_Handler(card, new CardEventArgs(CardEventType.SingleSelectItem));

            Click(Field(CardMenu, "_cutButton"));
            Click(Field(CardMenu, "_deleteButton"));

            Assert.Contains(card, ActiveCard.GetDocument().GetDisplayItems());
            Assert.Empty(Clipboard);
        }

        [Fact]
        public void CardMenuCommandsFollowTheSelection()
        {
            NewTemplate("Visitor");
            var cut = (DotNetBar.ButtonItem)Field(CardMenu, "_cutButton");

            AddClickedText();
            Assert.True(cut.Enabled);

            ActiveCard.EventFromVisual_Handler(null, new CardEventArgs(CardEventType.ClearSelection));
            Assert.False(cut.Enabled);
        }

        [Fact]
        public void CardMenuPropertiesShowsThePopupForTheSelectedItem()
        {
            NewTemplate("Visitor");
            var text = AddClickedText();
            var popup = (PropertiesPopup)Field(_designer, "_propertiesPopup");

            Click(Field(CardMenu, "_propertiesButton"));

            Assert.True(popup.Visible);
            Assert.Same(text, Field(popup, "_baseItem"));
            popup.Hide();
        }

        [Fact]
        public void AFontChosenInThePropertiesIsStoredOnTheItem()
        {
            NewTemplate("Visitor");
            var text = AddClickedText();
            var popup = (PropertiesPopup)Field(_designer, "_propertiesPopup");
            Click(Field(CardMenu, "_propertiesButton"));
            var size = ((DotNetBar.ComboBoxItem)Field(popup, "comboFontSize")).ComboBoxEx;
            var name = ((DotNetBar.ComboBoxItem)Field(popup, "comboFontName")).ComboBoxEx;

            // The user picks the last entry of each list: the selection changes, then is committed.
            foreach (var combo in new[] { size, name })
            {
                combo.SelectedIndex = combo.Items.Count - 1;
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(combo, new object[] { EventArgs.Empty });
            }
            popup.Hide();

            Assert.Equal("72", text.GetProperty(PropertyType.FontPointSize));
            Assert.Equal(name.SelectedItem, text.GetProperty(PropertyType.FontName));
        }

        [Fact]
        public void CardMenuLockTogglesTheSelectedItem()
        {
            NewTemplate("Visitor");
            var text = AddClickedText();

            Click(Field(CardMenu, "_lockedButton"));
            Assert.True(text.Locked);

            Click(Field(CardMenu, "_lockedButton"));
            Assert.False(text.Locked);
        }

        [Fact]
        public void StartupFillsTheShapeChoicesOfTheProperties()
        {
            Assert.Equal(2, EnumFieldConverter.GetEnumValues(PropertyType.ENUM_SHAPETYPE).Length);
        }

        [Fact]
        public void OptionsShowTheCurrentUnitAndSettings()
        {
            string unit = null, timeout = null;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.OfType<Options>().ToList())
                {
                    unit = ((DotNetBar.ComboBoxItem)Field(form, "comboUnitTypes")).Text;
                    timeout = ((Control)Field(form, "txtMessageTimeout")).Text;
                    form.Close();
                }
            };
            timer.Start();

            Click(OfficeItem("cmdOptions"));
            timer.Dispose();

            Assert.Equal(ApplicationShared.Language.GetText((int)Config.UnitType.mm), unit);
            Assert.Equal("0", timeout);
        }

        [Fact]
        public void StatusBarZoomScalesTheActiveCardAndItsPage()
        {
            NewTemplate("Visitor");

            ((DotNetBar.SliderItem)Field(Field(_designer, "_statusBar"), "siScale")).Value = 50;

            Assert.Equal(1.5f, ActiveCard.GetZoomScale());
            var page = (PagePanel)Pages.SelectedTab.AttachedControl.Controls["PagePanel"];
            Assert.Equal(1.5f, (float)Field(page, "_zoomScale"));
        }

        private Control RibbonButton(PanelItemType type)
        {
            var buttons = (System.Collections.Generic.Dictionary<PanelItemType, DotNetBar.ButtonX>)Field(_designer.GetRibbonPanel(), "_buttons");
            return buttons[type];
        }

        [Fact]
        public void RibbonSaveStoresTheActiveTemplate()
        {
            NewTemplate("Visitor");

            Click(RibbonButton(PanelItemType.DocumentSave));

            Assert.True(_sql.Sent("pda_SavePredefinedCardTemplate"));
        }

        [Fact]
        public void RibbonCloseClosesTheActiveCard()
        {
            NewTemplate("Visitor");
            NewTemplate("Contractor");

            Click(RibbonButton(PanelItemType.DocumentClose));

            Assert.Equal(new[] { "Visitor" }, Pages.Tabs.Cast<DotNetBar.TabItem>().Select(t => t.Text));
        }

        [Fact]
        public void ACardReopenedAfterTheLastCardClosedEnablesTheRibbonAgain()
        {
            NewTemplate("Visitor");
            Click(OfficeItem("cmdClose"));
            // The page control reports the selection left (none) once its timer ticks.
            var timer = (Timer)Field(Field(_designer, "_pageControl"), "timerPage");
            var until = DateTime.Now.AddSeconds(10);
            while (timer.Enabled && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.False(RibbonButton(PanelItemType.DocumentSave).Enabled);

            NewTemplate("Visitor");

            Assert.True(RibbonButton(PanelItemType.DocumentSave).Enabled);
        }

        [Fact]
        public void ATemplateAndUserOnTheCommandLineArePrinted()
        {
            const string templateList = "SELECT CardId, TemplateName FROM dbo.PredefinedCardTemplate";
            Assert.False(_sql.Sent(templateList));
            var console = Console.Out;
            var output = new System.IO.StringWriter();
            Console.SetOut(output);
            try
            {
                // The stand-in holds no templates, so the print stops at the template lookup.
                new MainComponentObject(_sql.ConnectionString, new[] { "server=127.0.0.1", "7:5" }).Dispose();
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.True(_sql.Sent(templateList));
            Assert.Contains("ExecutingPrintTemplateId7", output.ToString());
        }

        [Fact]
        public void CardEventArgsWithoutAnUndoStepDescribeThemselves()
        {
            Assert.Contains("VisibleRect", new CardEventArgs(CardEventType.InvalidateAll, System.Drawing.Rectangle.Empty).ToString());
        }
    }
}
