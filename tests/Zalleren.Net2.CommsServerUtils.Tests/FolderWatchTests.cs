using System;
using System.IO;
using System.Text;
using Xunit;
using Zalleren.Net2.Utils;
using Zalleren.Tests.Shared;

namespace Zalleren.Net2.CommsServerUtils.Tests
{
    public class FolderWatchTests
    {
        // Row 7 was converted on an earlier startup; row 8 still holds the legacy hex form. The data
        // folder is not there, so the startup run does only the password conversion.
        [Fact]
        public void Startup_converts_only_the_passwords_still_in_the_legacy_form()
        {
            var w = new BinaryWriter(new MemoryStream());
            byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
            w.Write((byte)0x81); w.Write((ushort)3);
            w.Write(0); w.Write((ushort)0); w.Write((byte)0x38); Name(w, "U/N");
            w.Write(0); w.Write((ushort)1); w.Write((byte)0xE7); w.Write((ushort)400); w.Write(collation); Name(w, "Password");
            w.Write(0); w.Write((ushort)1); w.Write((byte)0xE7); w.Write((ushort)400); w.Write(collation); Name(w, "AKAY");
            w.Write((byte)0xD1); w.Write(7); Text(w, Net2Encryption.RijndaelEncrypt("secret")); Text(w, Net2Encryption.RijndaelEncrypt("key"));
            w.Write((byte)0xD1); w.Write(8); Text(w, "41424344"); Text(w, "4546");
            w.Write((byte)0xFD); w.Write((ushort)0x10); w.Write((ushort)0xC1); w.Write(2L);

            string connectionString = DataProvider.ConnectionString;
            using (var sql = new SqlRelay())
            {
                sql.Answer("SELECT * FROM t_AcuUsernamePassword", ((MemoryStream)w.BaseStream).ToArray());
                DataProvider.ConnectionString = sql.ConnectionString;
                try
                {
                    FolderWatch.InitialRun(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
                    Assert.True(sql.Sent("UPDATE t_AcuUsernamePassword", "WHERE [U/N] = 8"));
                    Assert.False(sql.Sent("UPDATE t_AcuUsernamePassword", "WHERE [U/N] = 7"));
                }
                finally
                {
                    DataProvider.ConnectionString = connectionString;
                }
            }
        }

        private static void Name(BinaryWriter w, string name)
        {
            w.Write((byte)name.Length);
            w.Write(Encoding.Unicode.GetBytes(name));
        }

        private static void Text(BinaryWriter w, string text)
        {
            var bytes = Encoding.Unicode.GetBytes(text);
            w.Write((ushort)bytes.Length);
            w.Write(bytes);
        }
    }
}
