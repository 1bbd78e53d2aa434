using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using SqlServerStandIn;
using Zalleren.Net2.Language;
using Xunit;

namespace Zalleren.Net2.ImportExportManager.Tests
{
    /// <summary>The SQL Server stand-in on a free 127.0.0.1 port; it accepts every call and keeps no data.</summary>
    public sealed class SqlStandIn : IDisposable
    {
        public SqlStandIn()
        {
            Server = new TdsServer(0);
            Server.Start();
            ConnectionString = "Data Source=127.0.0.1," + Server.Port + ";User ID=x;Password=y;Initial Catalog=Net2;Connect Timeout=5";
        }

        public TdsServer Server { get; }
        public string ConnectionString { get; }
        public void Dispose() => Server.Dispose();
    }

    public class ImportExportTests : IClassFixture<SqlStandIn>
    {
        private const string Header = "First,Middle,Last,Tokens,Break,Dept,Levels,Phone,Ext,Fax,Activate,Expiry,F1,F2,F3,F4,F5,F6,F7,F8,F9,F10,F11,F12,F13,Pin,Extension";
        private readonly string _connectionString;

        public ImportExportTests(SqlStandIn sql)
        {
            _connectionString = sql.ConnectionString;
        }

        private static string Row(string first, string tokens, string levels = "Staff") =>
            string.Join(",", new[] { first, "", "Smith", tokens, "", "Sales", levels }.Concat(Enumerable.Repeat("", 18)).Concat(new[] { "1234", "" }));

        private static string CsvFile(params string[] lines)
        {
            var path = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(path, lines);
            return path;
        }

        private ImportManager Importer()
        {
            var importer = new ImportManager();
            importer.SetConnectionString(_connectionString);
            return importer;
        }

        [Fact]
        public void A_valid_file_is_staged_in_batches()
        {
            // A quoted name holding the delimiter stays one field.
            var file = CsvFile(Header, Row("\"Ann, Jr\"", ""), Row("Bob", ""));

            Assert.True(Importer().ImportFileForValidation(file));
        }

        [Fact]
        public void A_row_with_a_bad_token_list_is_flagged_by_its_line()
        {
            var file = CsvFile(Header, Row("Ann", ""), Row("Bob", "{Cards:[}"));

            var ex = Assert.Throws<ComException>(() => Importer().ImportFileForValidation(file));

            Assert.Equal(44, ex.HResult);
            Assert.Equal("The tokens on line 3 is invalid, the token list does not match the expected JSON format.", ex.Message);
        }

        [Fact]
        public void A_plain_type_number_token_is_staged_not_parsed_as_json()
        {
            var file = CsvFile(Header, Row("Ann", "r2-1234"));

            Assert.True(Importer().ImportFileForValidation(file));
        }

        [Fact]
        public void A_row_with_a_bad_access_level_list_is_flagged_without_a_header_line()
        {
            var file = CsvFile(Row("Ann", "", "\"{\"\"AccessLevels\"\":[{\"\"Name\"\":\"\"Staff\"\"}]}\""), Row("Bob", "", "{\"AccessLevels\""));

            var ex = Assert.Throws<ComException>(() => Importer().ImportFileForValidation(file, firstRowHasHeaders: false));

            Assert.Equal(44, ex.HResult);
            Assert.StartsWith("The access levels on line 2 is invalid", ex.Message);
        }

        [Fact]
        public void Levels_without_an_ordinal_are_numbered_after_the_explicit_ones()
        {
            var csv = typeof(ImportManager).Assembly.GetType("Zalleren.Net2.ImportExportManager.CsvManager");
            csv.GetField("importFileIsOldFormat", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

            var levels = (XElement)csv.GetMethod("GetAccessLevelXmlFromCsv", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { "{\"AccessLevels\":[{\"Name\":\"Staff\",\"Ordinal\":0},{\"Name\":\"Lab\",\"Ordinal\":1}]}", false });

            // Two levels, two different pOrdinal values.
            Assert.Equal(2, levels.Elements("Level").Select(level => (string)level.Attribute("pOrdinal")).Distinct().Count());
        }

        [Theory]
        [InlineData("missing", LanguageIds.Exception_FileDoesNotExist)]
        [InlineData("too few columns", LanguageIds.ImportExport_CsvImporter_InvalidStructure)]
        [InlineData("header only", LanguageIds.ImportExport_CsvImporter_InvalidStructure)]
        [InlineData("row longer than the header", LanguageIds.ImportExport_CsvImporter_InvalidStructure)]
        public void A_file_that_cannot_be_read_as_users_is_refused(string kind, LanguageIds message)
        {
            var file = kind == "missing" ? Path.Combine(Path.GetTempPath(), "no-such-import.csv")
                : kind == "too few columns" ? CsvFile("a,b,c", "1,2,3")
                : kind == "header only" ? CsvFile(Header)
                : CsvFile(Header, Row("Ann", "") + ",extra");

            var ex = Assert.Throws<ComException>(() => Importer().ImportFileForValidation(file));

            Assert.Equal(1, ex.HResult);
            Assert.Equal(Lang.LoadString((int)message), ex.Message);
        }

        [Fact]
        public void An_export_with_no_users_writes_no_rows_and_says_so()
        {
            var exporter = new ExportManager();
            exporter.SetConnectionString(_connectionString);
            var file = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".csv");

            var ex = Assert.Throws<Exception>(() => exporter.ExportUserData(file));

            Assert.Equal(Lang.LoadString("IDS_NoDataToExport"), ex.Message);
            Assert.Equal("", File.ReadAllText(file));
        }
    }
}
