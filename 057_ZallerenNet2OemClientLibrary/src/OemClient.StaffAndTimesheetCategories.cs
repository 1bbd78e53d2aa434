/*
 * Wraps calls on the shared _remotingLayer for card printing, user purging, timezone lookup and
 * staff and timesheet category maintenance, reporting failure through LastErrorMessage instead of
 * exceptions. Every public method catches any exception, stores its message in LastErrorMessage
 * and returns false or null. A false or null result from the remoting layer signals a remote
 * failure, and the layer's own LastErrorMessage is then copied across. Card printing works
 * differently: it starts an external executable found through a registry path, waits for it with a
 * registry-configured timeout and reads its standard output as the error text. Each category write
 * turns the supplied typed rows into one string and sends it in a single remote call.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using Zalleren.Net2.Utils;
using Zalleren.Remoting.Channel;
using Zalleren.Remoting.RemotingLayerInterfaces;

namespace Zalleren.Net2.OemClientLibrary;

public partial class OemClient : IDisposable
    {
        /// <summary>
        /// Returns true only when the tool exits within the timeout and writes nothing but
        /// whitespace to standard output. Any non-blank output becomes LastErrorMessage.
        /// LastErrorMessage is cleared at the start here, while the other methods in this file
        /// leave an earlier message in place when they succeed.
        /// </summary>
        public bool PrintCardTemplate(int userId, int cardId, string printer)
        {
            // printed stays false on every path except a clean exit with no output, so any early
            // throw reports failure.
            var printed = false;
            StreamReader streamReader = null;
            Process process = null;
            LastErrorMessage = string.Empty;
            try
            {
                var encryptedConnectionString = _remotingLayer.EncryptedConnectionString;
                // Timeout in milliseconds passed to WaitForExit; a stored value of 0 is replaced
                // by 400000, which is 400 seconds or about 6.7 minutes.
                var printTimeoutMs = RegistryFunctions.ReadIntFromRegistry(
                    RegistryFunctions.GetRegistryKey("bdb3e08c-ff14-4179-afd6-c49f00df8ed1"),
                    "241401e2-33a5-4b92-9a5d-e886f4684136");
                if (printTimeoutMs == 0) printTimeoutMs = 400000;
                // The registry string names the folder that holds the tool; a backslash is
                // appended before Path.Combine adds the executable name.
                var pathRoot =
                    RegistryFunctions.ReadStringFromRegistry(RegistryFunctions.GetRegistryKey("bdb3e08c-ff14-4179-afd6-c49f00df8ed1"),
                        "13755e9e-0c33-42cf-8fdf-cb3f89f10492") + "\\";
                var path = Path.Combine(pathRoot, "CE6F9D02-9D57-40a7-9D80-18B00668A3FC.exe");
                // A missing executable throws here, and the catch turns that into a localized
                // LastErrorMessage naming both the file and the folder.
                if (!File.Exists(path))
                    throw new Exception(string.Format(
                        ResourceString.GetCultureString("CardTemplatePrinterNotFound"), "CE6F9D02-9D57-40a7-9D80-18B00668A3FC.exe",
                        pathRoot));
                var processStartInfo = new ProcessStartInfo(path);
                // With a printer name, a fourth -extparams argument carries it. Without one, the
                // shorter format has only three placeholders, so string.Format ignores the unused
                // printer argument. For cardId 5 and userId 12, the command line holds -cmdkey:5
                // and -currentuid:12.
                var argumentsFormat =
                    !string.IsNullOrEmpty(printer)
                        ? "-print \"-compact\" \"-cmdkey:{0}\" \"-currentuid:{1}\" \"-conn:{2}\"\"%20%20-custompic=1%20-hidesave=1\" \"-extparams:{3}\""
                        : "-print \"-compact\" \"-cmdkey:{0}\" \"-currentuid:{1}\" \"-conn:{2}\"\"%20%20-custompic=1%20-hidesave=1\"";
                processStartInfo.Arguments = string.Format(argumentsFormat, cardId, userId, encryptedConnectionString,
                    printer);
                processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                processStartInfo.CreateNoWindow = true;
                processStartInfo.ErrorDialog = false;
                // UseShellExecute must be false for RedirectStandardOutput to be allowed; the
                // hidden window and disabled error dialog keep the tool from showing any UI.
                processStartInfo.UseShellExecute = false;
                processStartInfo.RedirectStandardOutput = true;
                process = Process.Start(processStartInfo);
                streamReader = process.StandardOutput;
                // Standard output is drained while waiting, so the tool cannot block on a full pipe.
                var outputTask = streamReader.ReadToEndAsync();
                // WaitForExit returns once the timeout passes even if the tool is still running,
                // so the outcome is decided by HasExited and not by this call.
                process.WaitForExit(printTimeoutMs);

                // The tool is still running after the wait, so it is treated as a print failure.
                // Its output is not used on this path.
                if (!process.HasExited)
                {
                    LastErrorMessage = ResourceString.GetCultureString("CardTemplatePrinterFailure");
                }
                else
                {
                    // Result blocks until the output stream closes. Trimming means whitespace-only
                    // output counts as success, and any other text is taken as the tool's error
                    // message.
                    var toolOutput = outputTask.Result.Trim();
                    if (!string.IsNullOrEmpty(toolOutput))
                        LastErrorMessage = toolOutput;
                    else
                        printed = true;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }
            finally
            {
                // Dispose releases the Process object only; a tool still running after the timeout
                // is not stopped here.
                if (process != null) process.Dispose();
            }

            return printed;
        }

        /// <summary>
        /// Returns true only when the remote purge reports success; otherwise the remote message or
        /// the exception text is left in LastErrorMessage.
        /// </summary>
        public bool PurgeUser(int userId)
        {
            var purged = false;
            try
            {
                // The cast to uint wraps negative ids in the default unchecked context, so -1 is
                // sent as 4294967295.
                purged = _remotingLayer.PurgeUser((uint)userId);
                if (!purged) LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return purged;
        }

        /// <summary>
        /// Returns null on failure. A null XML result means the remote call failed, and its message
        /// is copied; otherwise the XML is turned into the timezone set.
        /// </summary>
        public ITimezones ViewTimezones()
        {
            ITimezones result = null;
            try
            {
                var timezonesXml = _remotingLayer.ViewTimezones();
                if (timezonesXml == null)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                    return null;
                }

                result = CreateTimeZoneDataSet(timezonesXml);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Same flow as the parameterless overload, with tzOnly passed through to the remote call.
        /// </summary>
        public ITimezones ViewTimezones(bool tzOnly)
        {
            ITimezones result = null;
            try
            {
                var timezonesXml = _remotingLayer.ViewTimezones(tzOnly);
                if (timezonesXml == null)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                    return null;
                }

                result = CreateTimeZoneDataSet(timezonesXml);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Same flow again for one tzId. A null XML result or any exception gives null.
        /// </summary>
        public ITimezones ViewTimezones(int tzId, bool tzOnly)
        {
            ITimezones result = null;
            try
            {
                var timezonesXml = _remotingLayer.ViewTimezones(tzId, tzOnly);
                if (timezonesXml == null)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                    return null;
                }

                result = CreateTimeZoneDataSet(timezonesXml);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// EditorBrowsableState.Never hides this member from IntelliSense, but it stays callable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ITimesheetCategories ViewTimesheetCategories()
        {
            TimesheetCategories timesheetCategories = null;
            try
            {
                var table = _remotingLayer.ViewTimesheetCategories();
                if (table == null)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                    return null;
                }

                // DeriveSimpleList receives the raw table, a localized failure message, and the
                // typed set and list types. Its result is cast to TimesheetCategories, and an
                // invalid cast is caught like any other exception, which gives null.
                timesheetCategories =
                    (TimesheetCategories)DeriveSimpleList(table, ResourceString.GetCultureString("GetTimesheetCategoriesFailed"),
                        typeof(TimesheetCategoriesSet), typeof(TimesheetCategories));
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return timesheetCategories;
        }

        /// <summary>
        /// Mirrors ViewTimesheetCategories, using the staff category failure message and the staff
        /// set and list types.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IStaffCategories ViewStaffCategories()
        {
            StaffCategories staffCategories = null;
            try
            {
                var table = _remotingLayer.ViewStaffCategories();
                if (table == null)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                    return null;
                }

                staffCategories = (StaffCategories)DeriveSimpleList(table, ResourceString.GetCultureString("GetStaffCategoriesFailed"),
                    typeof(StaffCategoriesSet), typeof(StaffCategories));
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return staffCategories;
        }

        /// <summary>
        /// Sends all rows in one remote call, so one boolean covers the whole batch. Callers cannot
        /// tell from the result which row a failure belongs to.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool AddStaffCategories(StaffCategoriesSet.StaffCategoryRow[] newCatRows)
        {
            var result = false;
            var stringBuilder = new StringBuilder();
            try
            {
                // A null array throws on enumeration and is reported as false through the catch.
                // An empty array sends an empty string.
                foreach (var staffCategoryRow in newCatRows)
                {
                    // Columns are read without null checks. A typed row's getter throws on a
                    // DBNull value, which ends the whole call with false before anything is sent.
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "0", staffCategoryRow.StaffCategoryName,
                        staffCategoryRow.HolidayAllowance, staffCategoryRow.WorkingDay);
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "0", staffCategoryRow.ExpectedStartTime);
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "0", staffCategoryRow.ExpectedBreakSeconds);
                }

                result = _remotingLayer.AddStaffCategories(stringBuilder.ToString());
                if (!result) LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }
            finally
            {
                stringBuilder.Length = 0;
            }

            return result;
        }

        /// <summary>
        /// Unlike the add path, each nullable column is checked before it is read, and an unset
        /// value becomes empty text, so partly filled rows can still be sent.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UpdateStaffCategories(StaffCategoriesSet.StaffCategoryRow[] catRows)
        {
            var result = false;
            var stringBuilder = new StringBuilder();
            try
            {
                foreach (var staffCategoryRow in catRows)
                {
                    // StaffCategoryID is read without a null check, so every row must carry an ID
                    // or the call fails through the catch.
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "{0}", staffCategoryRow.StaffCategoryID);
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "{0}",
                        (!staffCategoryRow.IsStaffCategoryNameNull() ? staffCategoryRow.StaffCategoryName : string.Empty));
                    var fieldText = !staffCategoryRow.IsHolidayAllowanceNull()
                        ? string.Format(CultureInfo.CurrentCulture, "1", staffCategoryRow.HolidayAllowance)
                        : string.Empty;
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "{0}", fieldText);
                    fieldText = !staffCategoryRow.IsWorkingDayNull() ? string.Format(CultureInfo.CurrentCulture, "1", staffCategoryRow.WorkingDay) : "";
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "{0}", fieldText);
                    fieldText = !staffCategoryRow.IsExpectedStartTimeNull()
                        ? string.Format(CultureInfo.CurrentCulture, "1", staffCategoryRow.ExpectedStartTime)
                        : string.Empty;
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "{0}", fieldText);
                    fieldText = !staffCategoryRow.IsExpectedBreakSecondsNull()
                        ? string.Format(CultureInfo.CurrentCulture, "1", staffCategoryRow.ExpectedBreakSeconds)
                        : string.Empty;
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "0", fieldText);
                }

                // The remote result alone decides the return value. On false, the remote layer's
                // message replaces LastErrorMessage.
                result = _remotingLayer.UpdateStaffCategories(stringBuilder.ToString());
                if (!result) LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }
            finally
            {
                stringBuilder.Length = 0;
            }

            return result;
        }

        /// <summary>
        /// All ids go into one string and one remote call. A null array throws on enumeration and
        /// is reported as false through the catch.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool DeleteStaffCategories(int[] catIds)
        {
            var result = false;
            var stringBuilder = new StringBuilder();
            try
            {
                foreach (var catId in catIds)
                {
                    if (stringBuilder.Length > 0) stringBuilder.Append("");
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "0", catId);
                }

                result = _remotingLayer.DeleteStaffCategories(stringBuilder.ToString());
                if (!result) LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }
            finally
            {
                stringBuilder.Length = 0;
            }

            return result;
        }

        /// <summary>
        /// The three boolean columns are converted to 1 or 0 before formatting, and all other
        /// columns are read without null checks.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool AddTimesheetCategories(TimesheetCategoriesSet.TimesheetCategoryRow[] newCatRows)
        {
            var result = false;
            var stringBuilder = new StringBuilder();
            try
            {
                foreach (var timesheetCategoryRow in newCatRows)
                {
                    // A DBNull in Name, Duration or Rate makes the typed getter throw, which
                    // aborts the whole batch with false.
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "1", timesheetCategoryRow.Name, timesheetCategoryRow.Duration,
                        timesheetCategoryRow.Rate);
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "3", timesheetCategoryRow.TakeAsHoliday ? 1 : 0,
                        timesheetCategoryRow.ShowInSummary ? 1 : 0);
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "4", timesheetCategoryRow.TakeAsSickness ? 1 : 0);
                }

                result = _remotingLayer.AddTimesheetCategories(stringBuilder.ToString());
                if (!result) LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }
            finally
            {
                stringBuilder.Length = 0;
            }

            return result;
        }

        /// <summary>
        /// Unset columns become empty text. Set booleans become Yes or No, not the 1 or 0 used by
        /// AddTimesheetCategories.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UpdateTimesheetCategories(TimesheetCategoriesSet.TimesheetCategoryRow[] catRows)
        {
            var result = false;
            var stringBuilder = new StringBuilder();
            try
            {
                foreach (var timesheetCategoryRow in catRows)
                {
                    // CategoryID is read with no null check, while a null Name falls back to an
                    // empty string.
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "1", timesheetCategoryRow.CategoryID,
                        !timesheetCategoryRow.IsNameNull() ? timesheetCategoryRow.Name : string.Empty);
                    // This string.Format overload takes the current culture implicitly, the same
                    // culture the builder is given explicitly.
                    var fieldText = !timesheetCategoryRow.IsDurationNull() ? string.Format("0", timesheetCategoryRow.Duration) : string.Empty;
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "0", fieldText);
                    fieldText = !timesheetCategoryRow.IsRateNull() ? string.Format("0", timesheetCategoryRow.Rate) : string.Empty;
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "0", fieldText);
                    fieldText = !timesheetCategoryRow.IsTakeAsHolidayNull() ? !timesheetCategoryRow.TakeAsHoliday ? "No" : "Yes" : string.Empty;
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "3", fieldText);
                    fieldText = !timesheetCategoryRow.IsShowInSummaryNull() ? !timesheetCategoryRow.ShowInSummary ? "No" : "Yes" : string.Empty;
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "3", fieldText);
                    fieldText = !timesheetCategoryRow.IsTakeAsSicknessNull() ? !timesheetCategoryRow.TakeAsSickness ? "No" : "Yes" : string.Empty;
                    stringBuilder.AppendFormat(CultureInfo.CurrentCulture, "4", fieldText);
                }

                // One remote call carries every row, and on false the remote layer's message is
                // copied into LastErrorMessage.
                result = _remotingLayer.UpdateTimesheetCategories(stringBuilder.ToString());
                if (!result) LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }
            finally
            {
                stringBuilder.Length = 0;
            }

            return result;
        }
    }
