/*
 * Turns a delimited file of user records into batches of XML strings. Callers can check that the
 * file exists and is not locked, that it has at least 26 columns and a data row, and whether its
 * access-level column is plain text or JSON. The last three checks each read the file afresh
 * through CSVReader. The format check stores its answer in a static flag that the access-level
 * conversion reads later, so it must run before ConvertCsvToXml on the same file. ConvertCsvToXml
 * maps each row to a UserRecord element and hands the token and access-level columns to helpers
 * that turn plain text or JSON into Cards and Levels elements.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Zalleren.Net2.CommonUtils;
using System.Xml.Linq;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace Zalleren.Net2.ImportExportManager
{
    static class CsvManager
    {
        /// <summary>
        /// Column positions in a row. Only access_lvl (6) and user_id (26) are used;
        /// ConvertCsvToXml otherwise indexes columns by number.
        /// </summary>
        private enum columnNames { surName = 0, firstName = 1, middleName = 2, tokens = 3, pin = 4, department = 5, access_lvl = 6, phone = 7, ext = 8, fax = 9, activate_date = 10, expiry_date = 11, field1 = 12, field2 = 13, field3 = 14, field4 = 15, field5 = 16, field6 = 17, field7 = 18, field8 = 19, field9 = 20, field10 = 21, field11 = 22, field12 = 23, field13 = 24, field14 = 25, user_id = 26 };
        /// <summary>
        /// Shared by every call. It is set by isImportFileIsOldFormat and read by
        /// GetAccessLevelXmlFromCsv, so its value comes from whichever file was checked last. Until
        /// that check runs it stays false, which means the JSON form.
        /// </summary>
        private static bool importFileIsOldFormat = false;

        internal static bool ValidateFileExists(string fileName)
        {
            return File.Exists(fileName);
        }

        internal static bool IsFileInUse(FileInfo fileName)
        {
            FileStream stream = null;

            try
            {
                // FileShare.None fails with an IOException while any other handle is open on the
                // file, which is how a lock is detected. Because FileNotFoundException derives
                // from IOException, a missing file also reports true. Other exceptions, such as
                // UnauthorizedAccessException, are not caught.
                stream = fileName.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                // The stream only serves as a probe, so it is closed at once.
                if(stream != null)
                    stream.Close();
            }

            return false;
        }

        internal static bool isImportFileIsOldFormat(string fileName, bool firstRowHasHeaders, string delimiter, Encoding encoding)
        {
            using (DataTable rawTable = CSVReader.ReadCSVFile(fileName, firstRowHasHeaders, delimiter, encoding))
            {
                // A file is old format when no row's access-level column holds a double quote or
                // an opening brace, both of which a JSON object contains. For example, Staff
                // passes, while {"AccessLevels":[]} marks the file as new. A file with no data
                // rows counts as old format, because Any returns false on an empty sequence.
                importFileIsOldFormat = !rawTable.Rows.Cast<DataRow>().Any(rw => rw[(int)columnNames.access_lvl].ToString().Contains("\"") || rw[(int)columnNames.access_lvl].ToString().Contains("{"));

                return importFileIsOldFormat;
            }
        }

        /// <summary>
        /// Reads the whole file just to check its shape, and returns false rather than throwing for
        /// a short or empty table.
        /// </summary>
        internal static bool IsFileLayoutValid(string fileName, bool firstRowHasHeaders, string delimiter, Encoding encoding)
        {
            try
            {
                using (DataTable rawTable = CSVReader.ReadCSVFile(fileName, firstRowHasHeaders, delimiter, encoding))
                {
                    // Fewer than 26 columns or no data rows rejects the file. Column 26 is
                    // optional and checked later in ConvertCsvToXml.
                    if (rawTable.Columns.Count < 26) return false;

                    if (rawTable.Rows.Count <= 0) return false;
                }
            }
            catch(ArgumentException)
            {
                // Only an ArgumentException from reading is turned into false; other exceptions
                // propagate.
                return false;
            }

            return true;
        }

        internal static List<string> ConvertCsvToXml(string fileName, bool firstRowHasHeaders, string delimiter, bool convertCase, Encoding encoding)
        {
            // counter is the 1-based RowId across all batches. It is also the row reported when a
            // JSON error is rethrown.
            int counter = 0;
            bool extensionsPresent;

            try
            {
                using (DataTable rawTable = CSVReader.ReadCSVFile(fileName, firstRowHasHeaders, delimiter, encoding))
                {
                    List<String> xmlOutput = new List<String>();

                    // An empty table yields an empty list.
                    if (rawTable.Rows.Count != 0)
                    {
                        counter = 1;

                        // Column 26 is read only when the table has at least 27 columns;
                        // IsFileLayoutValid accepts 26, so shorter files must not index it.
                        extensionsPresent = rawTable.Columns.Count > (int)columnNames.user_id;

                        // Rows are emitted in batches of ten, one XML document per batch. For 25
                        // rows this gives three strings holding rows 1-10, 11-20 and 21-25, and
                        // RowId keeps counting from one batch to the next.
                        for (int i = 0; i < rawTable.Rows.Count; i += 10)
                        {
                            // The outer element is UserRecord wrapping UserRecords, which holds
                            // one UserRecord per row.
                            XDocument doc = new XDocument(new XElement(@"UserRecord", new XElement(@"UserRecords")));

                            XElement rootNode = doc.Element(@"UserRecord").Element(@"UserRecords");

                            foreach (DataRow rw in rawTable.Rows.Cast<DataRow>().Skip(i).Take(10))
                            {
                                // Empty cells become null content, which XElement ignores, so
                                // blank columns produce no element. Columns 10 and 11 are parsed
                                // with DateTime.Parse under the current culture and rewritten as
                                // dd/MM/yyyy; a parse failure is not caught here. The
                                // OccupantCarPark replacements upper-case the Occ_, Bsu_ and App_
                                // prefixes whether or not case conversion ran. Tokens and access
                                // levels are added last.
                                rootNode.Add(new XElement(@"UserRecord",
                                        new XElement(@"RowId", counter),
                                        (rw[0].ToString() != string.Empty) ? new XElement(@"FirstName", convertCase ? rw[0].ToString().ToProper() :  rw[0].ToString()) : null,
                                        (rw[1].ToString() != string.Empty) ? new XElement(@"MiddleName", convertCase ? rw[1].ToString().ToProper() : rw[1].ToString()) : null,
                                        (rw[2].ToString() != string.Empty) ? new XElement(@"LastName", convertCase ? rw[2].ToString().ToProper() : rw[2].ToString()) : null,
                                        (rw[4].ToString() != string.Empty) ? new XElement(@"DoorBreak", rw[4].ToString()) : null,
                                        (rw[5].ToString() != string.Empty) ? new XElement(@"DoorTime", convertCase ? rw[5].ToString().ToProper() : rw[5].ToString()) : null,
                                        (rw[7].ToString() != string.Empty) ? new XElement(@"OccupantHandicap", rw[7].ToString()) : null,
                                        (rw[8].ToString() != string.Empty) ? new XElement(@"OccupantHandicapHour", rw[8].ToString()) : null,
                                        (rw[9].ToString() != string.Empty) ? new XElement(@"OccupantHandicapPulse", rw[9].ToString()) : null,
                                        (rw[10].ToString() != string.Empty) ? new XElement(@"OccupantShortHandTimeZons", DateTime.Parse(rw[10].ToString()).ToString(@"dd/MM/yyyy")) : null,
                                        (rw[11].ToString() != string.Empty) ? new XElement(@"OccupantLonghandTimeZone", DateTime.Parse(rw[11].ToString()).ToString(@"dd/MM/yyyy")) : null,
                                        (rw[12].ToString() != string.Empty) ? new XElement(@"UserText1", convertCase ? rw[12].ToString().ToProper() : rw[12].ToString()) : null,
                                        (rw[13].ToString() != string.Empty) ? new XElement(@"UserText2", convertCase ? rw[13].ToString().ToProper() : rw[13].ToString()) : null,
                                        (rw[14].ToString() != string.Empty) ? new XElement(@"UserText3", convertCase ? rw[14].ToString().ToProper() : rw[14].ToString()) : null,
                                        (rw[15].ToString() != string.Empty) ? new XElement(@"UserText4", convertCase ? rw[15].ToString().ToProper() : rw[15].ToString()) : null,
                                        (rw[16].ToString() != string.Empty) ? new XElement(@"UserText5", rw[16].ToString()) : null,
                                        (rw[17].ToString() != string.Empty) ? new XElement(@"UserText6", rw[17].ToString()) : null,
                                        (rw[18].ToString() != string.Empty) ? new XElement(@"UserText7", rw[18].ToString()) : null,
                                        (rw[19].ToString() != string.Empty) ? new XElement(@"UserText8", rw[19].ToString()) : null,
                                        (rw[20].ToString() != string.Empty) ? new XElement(@"UserText9", rw[20].ToString()) : null,
                                        (rw[21].ToString() != string.Empty) ? new XElement(@"UserText10", convertCase ? rw[21].ToString().ToProper() : rw[21].ToString()) : null,
                                        (rw[22].ToString() != string.Empty) ? new XElement(@"CarRegPlate", rw[22].ToString()) : null,
                                        (rw[23].ToString() != string.Empty) ? new XElement(@"CarParkSpaces", rw[23].ToString()) : null,
                                        (rw[24].ToString() != string.Empty) ? new XElement(@"OccupantCarPark", convertCase ? rw[24].ToString().ToProper().Replace("Occ_", "OCC_").Replace("Bsu_", "BSU_").Replace("App_", "APP_") : rw[24].ToString().Replace("Occ_", "OCC_").Replace("Bsu_", "BSU_").Replace("App_", "APP_")) : null,
                                        (rw[25].ToString() != string.Empty) ? new XElement(@"PinCode", rw[25].ToString()) : null,
                                        (extensionsPresent) ? ((rw[26].ToString() != string.Empty) ? new XElement(@"PhoneExtension", rw[26].ToString()) : null) : null,
                                        (rw[3].ToString() != string.Empty) ? GetTokensXmlFromCsv(rw[3].ToString()): null,
                                        (rw[6].ToString() != string.Empty) ? GetAccessLevelXmlFromCsv(rw[6].ToString(), convertCase) : null
                                            )
                                    );

                                // counter advances only after the row's XML is built, so while a
                                // row fails it still holds that row's RowId.
                                counter += 1;
                            }

                            xmlOutput.Add(doc.ToString());
                        }
                    }

                    return xmlOutput;
                }
            }
            catch (InvalidJsonFormatException e)
            {
                throw new ComException(string.Format(e.Message, counter + (firstRowHasHeaders ? 1 : 0)), 44);
            }
        }

        static private XElement GetTokensXmlFromCsv(string tokenString)
        {
            string numberPart = "";
            int seperatorPosition = 0;

            // Text without a slash, colon, semicolon or comma is the plain form; text with them
            // (a JSON card list always holds a colon) is parsed as JSON. The repeated commas
            // inside the character class only add a comma to the set.
            Regex regex = new Regex(@"[/,\:,\;,\,]");
            // Cards is returned even when no card is added, as with an empty JSON card list.
            XElement tokens = new XElement(@"Cards");

            if (!regex.IsMatch(tokenString))
            {
                UserToken tkn = new UserToken();

                // A leading r marks the card as lost.
                tkn.Lost = tokenString.StartsWith("r") ? 1 : 0;

                // TrimStart removes every leading r, so rr5 and r5 both give the number part 5.
                numberPart = tokenString.TrimStart(Convert.ToChar("r"));

                // Text before the first hyphen is the numeric type and the rest is the card
                // number. For example, r3-12345 gives Lost 1, Type 3 and Number 12345, while 12345
                // alone gives Type 0. A non-numeric type makes Convert.ToInt32 throw, which this
                // method does not catch.
                seperatorPosition = numberPart.IndexOf("-", StringComparison.Ordinal);

                if (seperatorPosition != -1)
                {
                    tkn.Type = Convert.ToInt32(numberPart.Substring(0, seperatorPosition));
                    tkn.Number = numberPart.Substring(seperatorPosition + 1);
                }
                else
                {
                    tkn.Type = 0;
                    tkn.Number = numberPart;
                }

                // The plain form holds one card; a list of cards comes in the JSON form.
                tokens.Add(new XElement("Card", new XAttribute("pCardno", tkn.Number), new XAttribute("Type", tkn.Type), new XAttribute("Lost", Convert.ToInt16(tkn.Lost))));
            }
            else
            {
                try
                {
                    // Each deserialized card becomes a Card element with the same three attributes
                    // as the plain form.
                    foreach (var token in JsonConvert.DeserializeObject<UserTokens>(tokenString).Cards)
                    {
                        tokens.Add(new XElement("Card", new XAttribute("pCardno", token.Number), new XAttribute("Type", token.Type), new XAttribute("Lost", Convert.ToInt16(token.Lost))));
                    }
                }
                catch (JsonException)
                {
                    // The {0} is left for ConvertCsvToXml, which fills in the line number.
                    throw new InvalidJsonFormatException("The tokens on line {0} is invalid, the token list does not match the expected JSON format.");
                }
            }
            return tokens;
        }

        static private XElement GetAccessLevelXmlFromCsv(string accesslevelString, bool convertCase)
        {
            int counter = 0;
            XElement permissions = new XElement(@"Levels");

            // The static flag set by isImportFileIsOldFormat decides how the cell is parsed: the
            // old format takes the whole cell as one level name.
            if(importFileIsOldFormat)
            {
                // For example, Staff becomes a single Level with Level_cde Staff and pOrdinal 1.
                permissions.Add(new XElement("Level", new XAttribute("Level_cde", convertCase ? accesslevelString.ToProper() : accesslevelString), new XAttribute("pOrdinal", 1)));
            }
            else
            {
                try
                {
                    UserPermissions userPermissions = JsonConvert.DeserializeObject<UserPermissions>(accesslevelString);

                    if (userPermissions.AccessLevels != null)
                    {
                        // counter restarts at zero for each cell, so numbering of zero ordinals
                        // never carries over between rows.
                        counter = 0;

                        // Levels are sorted by Ordinal with zero ordinals last, so they are
                        // numbered by counter after the explicit ones. An explicit ordinal keeps
                        // its own value, and any later zero is numbered from one past it.
                        foreach (var accessLevel in userPermissions.AccessLevels.OrderBy(alv => alv.Ordinal == 0 ? int.MaxValue : alv.Ordinal))
                        {
                            if (accessLevel.Ordinal > 0)
                            {
                                counter = accessLevel.Ordinal;
                            }
                            else
                            {
                                counter += 1;
                            }

                            // For ordinals [0, 0, 3] this gives pOrdinal 3, 4 and 5. Negative
                            // ordinals sort first and keep their own value, because only zero
                            // is replaced.
                            permissions.Add(new XElement("Level", new XAttribute("Level_cde", convertCase ? accessLevel.Name.ToProper() : accessLevel.Name), new XAttribute("pOrdinal", (accessLevel.Ordinal != 0) ? accessLevel.Ordinal : counter)));
                        }
                    }

                    // Individual permissions follow the levels as Point elements, each naming an
                    // area and a time zone.
                    if (userPermissions.IndividualPermissions != null)
                    {
                        foreach(var accessPoint in userPermissions.IndividualPermissions)
                        {
                            permissions.Add(new XElement("Point", new XAttribute("Name", convertCase ? accessPoint.Area.ToProper() : accessPoint.Area), new XAttribute("TimeZone", convertCase ? accessPoint.TimeZone.ToProper() : accessPoint.TimeZone)));
                        }
                    }
                }
                catch (JsonException)
                {
                    // Only a JsonException is mapped here; ConvertCsvToXml fills the {0} with the
                    // line number.
                    throw new InvalidJsonFormatException("The access levels on line {0} is invalid, the end user access level list does not match the expected JSON format.");
                }
            }

            return permissions;
        }
    }
}
