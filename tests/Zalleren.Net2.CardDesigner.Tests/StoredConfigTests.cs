using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Xunit;
using Zalleren.Tests.Shared;

namespace Zalleren.Net2.CardDesigner.Tests
{
    /// <summary>
    /// The designer started with a stored configuration (the local Config.xml, found under a
    /// temporary XDG_DATA_HOME), so MainHandler.Initialise replaces the configuration with the
    /// loaded one; then the options change the unit.
    /// </summary>
    public class StoredConfigTests : IDisposable
    {
        private readonly string _home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _oldHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly SqlRelay _sql = new SqlRelay();
        private readonly MainComponentObject _designer;

        public StoredConfigTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_home, "share"));
            string file = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Zalleren\0645_ACE\Config.xml";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string xml = null;
            Config.Serialize(ref xml, new Config());
            File.WriteAllText(file, xml);
            _designer = new MainComponentObject(_sql.ConnectionString);
        }

        public void Dispose()
        {
            _designer.Dispose();
            _sql.Dispose();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldHome);
            Directory.Delete(_home, true);
        }

        private const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Instance;

        private static object Field(object owner, string name) => owner.GetType().GetField(name, Flags).GetValue(owner);

        [Fact]
        public void ChangingTheUnitConvertsTheItemsOfTheOpenCards()
        {
            // The office menu's New: a card named Visitor opens and becomes the active card.
            var office = Field(_designer, "_officeControl");
            office.GetType().GetMethod("newForm_Finished", Flags).Invoke(office, new object[] { new TemplateType { Name = "Visitor", Width = 86, Height = 54 }, EventArgs.Empty });
            var handler = Field(_designer, "_mainHandler");
            var card = (CardHandler)((Hashtable)Field(handler, "_cardHandlers"))[Field(handler, "_activeCardName")];
            var text = new TextItem();
            card.AddItemToDocument(text);
            text.DisplayLocationX = 25.4f;

            MainHandler.Config.ActiveUnitType = Config.UnitType.inch;

            Assert.Equal(1f, text.DisplayLocationX);
        }
    }
}
