using System;
using System.IO;
using System.Linq;
using Zalleren.Net2.Language;
using Xunit;

namespace Zalleren.Net2.ImportExportManager.Tests
{
    public class ImportLayoutCheckTests
    {
        [Fact]
        public void A_file_without_the_pin_column_is_refused_as_an_invalid_structure()
        {
            // 25 columns: everything up to column 24, no PIN column (25) the conversion reads.
            var path = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(path, new[] { string.Join(",", Enumerable.Range(0, 25).Select(i => "C" + i)), "Ann,,Smith" + new string(',', 22) });

            var ex = Assert.Throws<ComException>(() => new ImportManager().ImportFileForValidation(path));

            Assert.Equal(1, ex.HResult);
            Assert.Equal(Lang.LoadString((int)LanguageIds.ImportExport_CsvImporter_InvalidStructure), ex.Message);
        }
    }
}
