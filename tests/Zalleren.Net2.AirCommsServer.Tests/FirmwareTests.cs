using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using Zalleren.Net2.AirCommsServer;

namespace Zalleren.Net2.AirCommsServer.Tests
{
    public class FirmwareTests
    {
        [Fact]
        public void FileWithAnS804HashLineGivesItsImage()
        {
            const string record = "S2840000000102030472";
            string hash = Convert.ToBase64String(new SHA1CryptoServiceProvider().ComputeHash(Encoding.ASCII.GetBytes(record)));
            string fileName = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(fileName, new[] { "; Zalleren Net2 MK2 Firmware File", ":0400000001020304F2", ":00000001FF", record, "S804 " + hash });

                byte[] image = new Firmware(fileName, "MK2").FirmwareImage;

                // The four data bytes, padded with 0xFF to the next 16-byte boundary.
                Assert.Equal(new byte[] { 1, 2, 3, 4 }.Concat(Enumerable.Repeat((byte)0xFF, 12)), image);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void FileWithABadRecordMidwayGivesNoImage()
        {
            const string record = "S2840000000102030472";
            string hash = Convert.ToBase64String(new SHA1CryptoServiceProvider().ComputeHash(Encoding.ASCII.GetBytes(record)));
            string fileName = Path.GetTempFileName();
            try
            {
                // Record type 03 is not one the loader knows.
                File.WriteAllLines(fileName, new[] { "; Zalleren Net2 MK2 Firmware File", ":0400000001020304F2", ":0400100305060708D4", ":00000001FF", record, "S804 " + hash });

                Assert.Empty(new Firmware(fileName, "MK2").FirmwareImage);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void UpdateVersionIsReadFromTheVersionLine()
        {
            string fileName = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(fileName, new[] { "Firmware Version:105", ":00000001FF" });

                Assert.Equal(105U, Firmware.GetUpdateVersion(fileName));
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
