using System;
using System.IO;
using System.Text;
using Xunit;
using Zalleren.Net2.Utils;
using Zalleren.Tests.Shared;

namespace Zalleren.Net2.CommsServer.Tests
{
    [Collection("server")]
    public class MfaTests
    {
        // The site asks for e-mail MFA with a lifetime of 3600 seconds, and the operator passed
        // MFA ten minutes ago (a datetime column, in UTC), so MFA is not required again yet.
        [Fact]
        public void An_operator_who_passed_MFA_within_the_site_lifetime_needs_no_MFA()
        {
            var w = new BinaryWriter(new MemoryStream());
            w.Write((byte)0x81); w.Write((ushort)4);
            foreach (var name in new[] { "emailMFASite", "appMFASite", "MFA_Lifetime" })
            {
                w.Write(0); w.Write((ushort)1); w.Write((byte)0xA5); w.Write((ushort)8);
                w.Write((byte)name.Length); w.Write(Encoding.Unicode.GetBytes(name));
            }
            w.Write(0); w.Write((ushort)1); w.Write((byte)0x6F); w.Write((byte)8);
            w.Write((byte)"dateLastPassedMFAauth".Length); w.Write(Encoding.Unicode.GetBytes("dateLastPassedMFAauth"));
            DateTime passed = DateTime.UtcNow.AddMinutes(-10);
            w.Write((byte)0xD1);
            w.Write((ushort)1); w.Write((byte)1);
            w.Write((ushort)1); w.Write((byte)0);
            w.Write((ushort)4); w.Write(new byte[] { 0, 0, 0x0E, 0x10 });
            w.Write((byte)8); w.Write((int)(passed.Date - new DateTime(1900, 1, 1)).TotalDays); w.Write((int)(passed.TimeOfDay.TotalMilliseconds * 0.3));
            w.Write((byte)0xFD); w.Write((ushort)0x10); w.Write((ushort)0xC1); w.Write(1L);

            string connectionString = DataProvider.ConnectionString;
            using (var sql = new SqlRelay())
            {
                sql.Answer("MFA_Lifetime", ((MemoryStream)w.BaseStream).ToArray());
                DataProvider.ConnectionString = sql.ConnectionString;
                try
                {
                    Assert.False(new Net2MFA().IsMFARequired(5));
                }
                finally
                {
                    DataProvider.ConnectionString = connectionString;
                }
            }
        }
    }
}
