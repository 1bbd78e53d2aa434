using System;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace Zalleren.Net2.Utils.Tests
{
    /// <summary>Registry and settings round trips under Mono's registry (HKLM, below the product root).</summary>
    [Collection("Registry")]
    public class RegistryTests : IDisposable
    {
        private readonly string _key = RegistryFunctions.GetRegistryKey(@"\UtilsTests" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(_key, false);
        }

        [Fact]
        public void Values_written_read_back()
        {
            RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, _key, "S", "text");
            RegistryFunctions.WriteIntToRegistry(Registry.LocalMachine, _key, "I", 42);
            RegistryFunctions.WriteBooleanToRegistry(Registry.LocalMachine, _key, "B", true);

            Assert.Equal("text", RegistryFunctions.ReadStringFromRegistry(_key, "S"));
            Assert.Equal(42, RegistryFunctions.ReadIntFromRegistry(_key, "I"));
            Assert.True(RegistryFunctions.ReadBooleanFromRegistry(_key, "B"));
        }

        [Fact]
        public void Missing_and_unparsable_values_give_defaults()
        {
            RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, _key, "NotANumber", "x");

            Assert.Equal("dflt", RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, _key, "Missing", "dflt"));
            Assert.Equal(7, RegistryFunctions.ReadIntFromRegistry(Registry.LocalMachine, _key, "Missing", 7));
            Assert.Equal(0, RegistryFunctions.ReadIntFromRegistry(Registry.LocalMachine, _key, "NotANumber", 7));
            Assert.False(RegistryFunctions.ReadBooleanFromRegistry(_key + @"\Absent", "B"));
        }

        [Fact]
        public void String_array_is_numbered_from_one_and_read_back_sorted_without_blanks()
        {
            RegistryFunctions.WriteStringArrayToRegistry(Registry.LocalMachine, _key, "Filter", new[] { "a", "", "c" });
            Assert.Equal("a", RegistryFunctions.ReadStringFromRegistry(_key, "Filter1"));
            Assert.Equal(new[] { "a", "c" }, RegistryFunctions.ReadStringArrayFromRegistry(_key));

            RegistryFunctions.WriteStringArrayToRegistry(Registry.LocalMachine, _key, "Filter", new[] { "z" }, true);
            Assert.Equal(new[] { "z" }, RegistryFunctions.ReadStringArrayFromRegistry(_key));
        }

        [Fact]
        public void String_array_of_ten_or_more_is_read_back_in_the_order_written()
        {
            var values = Enumerable.Range(1, 12).Select(i => "v" + i).ToArray();
            RegistryFunctions.WriteStringArrayToRegistry(Registry.LocalMachine, _key, "Filter", values);

            Assert.Equal(values, RegistryFunctions.ReadStringArrayFromRegistry(_key));
        }

        [Fact]
        public void Delete_value_and_subkey()
        {
            RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, _key + @"\Child", "S", "text");
            RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, _key, "S", "text");

            RegistryFunctions.DeleteRegistryValue(Registry.LocalMachine, _key, "S");
            RegistryFunctions.DeleteRegistryValue(Registry.LocalMachine, _key, "S");
            RegistryFunctions.DeleteRegistrySubKey(_key, "Child");

            Assert.Equal(string.Empty, RegistryFunctions.ReadStringFromRegistry(_key, "S"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(_key + @"\Child"));
        }

        [Fact]
        public void Export_writes_reg_text_parent_first_with_escaped_strings()
        {
            RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, _key, "Path", "a\"b\\c");
            RegistryFunctions.WriteStringToRegistry(Registry.LocalMachine, _key + @"\Child", "S", "x");

            string text = RegistryFunctions.ExportKey(Registry.LocalMachine, _key);

            Assert.Contains("\"Path\"=\"a\\\"b\\\\c\"", text);
            // Mono's registry gives key names in lower case.
            Assert.True(text.IndexOf(@"\Child]", StringComparison.OrdinalIgnoreCase) > text.IndexOf("\"Path\""));
            Assert.Equal(string.Empty, RegistryFunctions.ExportKey(Registry.LocalMachine, _key + @"\Absent"));
        }

        [Fact]
        public void Export_writes_dwords_in_hex()
        {
            RegistryFunctions.WriteIntToRegistry(Registry.LocalMachine, _key, "D", 255);

            Assert.Contains("\"D\"=dword:000000ff", RegistryFunctions.ExportKey(Registry.LocalMachine, _key));
        }

        [Fact]
        public void Export_writes_expandable_and_multi_strings_as_stored_in_comma_separated_bytes_with_one_null_after_each_string()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(_key))
            {
                key.SetValue("E", "%HOME%", RegistryValueKind.ExpandString);
                key.SetValue("M", new[] { "a\u00e9", "c" }, RegistryValueKind.MultiString);
            }

            string text = RegistryFunctions.ExportKey(Registry.LocalMachine, _key);

            // UTF-16LE bytes, as a "Windows Registry Editor Version 5.00" file holds them.
            Assert.Contains("\"E\"=hex(2):25,00,48,00,4f,00,4d,00,45,00,25,00,00,00" + Environment.NewLine, text);
            Assert.Contains("\"M\"=hex(7):61,00,e9,00,00,00,63,00,00,00,00,00" + Environment.NewLine, text);
        }
    }

    [Collection("Registry")]
    public class Net2SettingsTests
    {
        [Fact]
        public void Host_and_last_operator_are_kept_in_the_registry()
        {
            string host = Net2Settings.HostName;
            int operatorId = Net2Settings.LastOperatorID;
            try
            {
                Net2Settings.HostName = "server7";
                Net2Settings.LastOperatorID = 12;
                Assert.Equal("server7", Net2Settings.HostName);
                Assert.Equal(12, Net2Settings.LastOperatorID);
                Assert.False(Net2Settings.IsLocalServer());

                Net2Settings.HostName = "127.0.0.1";
                Assert.True(Net2Settings.IsLocalServer());
            }
            finally
            {
                Net2Settings.HostName = host;
                Net2Settings.LastOperatorID = operatorId;
            }
        }

        [Fact]
        public void Connection_string_falls_back_to_the_data_provider()
        {
            Net2Settings.ConnectionString = null;
            Assert.Equal(DataProvider.ConnectionString, Net2Settings.ConnectionString);
            Net2Settings.ConnectionString = "Data Source=elsewhere";
            Assert.Equal("Data Source=elsewhere", Net2Settings.ConnectionString);
            Net2Settings.ConnectionString = null;
        }
    }
}
