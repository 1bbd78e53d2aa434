/*
 * Runs the roll call document import over a temporary folder and checks which files it deletes. An
 * imported XML document goes, while XML that does not parse, non-XML files and documents the
 * database could not take all stay. A missing folder must not throw.
 */
using System;
using System.IO;
using SqlServerStandIn;
using Xunit;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.BusinessFunctionality.Tests
{
    /// <summary>The start-up import of roll call documents that the engine (070) runs.</summary>
    public sealed class RollCallConversionTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a fresh folder, which Dispose deletes with its contents.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "Rollcall" + Guid.NewGuid().ToString("N"));
        private readonly TdsServer _server = new TdsServer(0);

        public RollCallConversionTests()
        {
            Directory.CreateDirectory(_folder);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        private string Write(string name, string text)
        {
            var path = Path.Combine(_folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void Documents_are_imported_and_removed_and_other_files_stay()
        {
            // The import writes to the SQL server started on its OS-chosen port.
            DataProvider.ConnectionString = "Data Source=127.0.0.1," + _server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
            var report = Write("Lobby.xml", "<RollCall><Area>Lobby</Area></RollCall>");
            // The root element is never closed, so this file cannot be parsed and must stay.
            var broken = Write("Broken.xml", "<RollCall>");
            var image = Write("photo.png", "x");

            RollCallConversion.ImportXMLDocumentsToSQLTable(_folder);

            Assert.False(File.Exists(report));
            Assert.True(File.Exists(broken));
            Assert.True(File.Exists(image));
        }

        [Fact]
        public void A_document_stays_when_the_database_cannot_take_it()
        {
            // Nothing listens on port 1, so the insert fails and the document must stay where it
            // was.
            DataProvider.ConnectionString = "Data Source=127.0.0.1,1;User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=2";
            var report = Write("Lobby.xml", "<RollCall />");

            RollCallConversion.ImportXMLDocumentsToSQLTable(_folder);

            Assert.True(File.Exists(report));
        }

        [Fact]
        public void A_missing_folder_is_skipped()
        {
            // Passes as long as no exception is thrown.
            RollCallConversion.ImportXMLDocumentsToSQLTable(Path.Combine(_folder, "absent"));
        }
    }
}
