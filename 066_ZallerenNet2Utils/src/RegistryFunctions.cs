/*
 * Static helpers that read, write, delete and export values in the Windows registry, mostly under
 * HKEY_LOCAL_MACHINE and the product root key. The readers open a subkey read-only and return a
 * caller-supplied default, or zero or empty, when the key or value is missing or a step throws;
 * they log the failure instead of rethrowing it. The writers create the subkey if needed and let
 * exceptions reach the caller. Booleans are stored as the strings "True"/"False", and arrays as
 * numbered values nameRoot1..N, which the array reader orders again by name length and then text.
 * ExportKey walks a key and its descendants through RegistryToText, rendering each value in .reg
 * text syntax and using FormatBytes for hex data.
 */
using Microsoft.Win32;
using System;
using System.Globalization;

namespace Zalleren.Net2.Utils
{
    public static class RegistryFunctions
    {
        /// <summary>
        /// One logger, named after the declaring type, shared by every method; the readers send
        /// their failures here instead of throwing.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Relative to HKEY_LOCAL_MACHINE wherever the HKLM overloads use it; subkeys appended to
        /// it carry their own leading backslash.
        /// </summary>
        private const string RegistryRoot = @"SOFTWARE\Zalleren Access";

        /// <summary>
        /// Subkey, under the root, of the Net2 software; the installer sets UpgradeRegValueName there
        /// on an upgrade.
        /// </summary>
        public const string Net2SoftwareRegKey = @"\Net2";
        public const string UpgradeRegValueName = @"Upgrade";
        /// <summary>The key the e-mail upgrade moves its settings within: the comms server's, where they are read.</summary>
        public const string UPGRADE_ROOT_KEY = "Comms Server";

        #region Registry
        /// <summary>
        /// The product's root key itself.
        /// </summary>
        public static string GetRegistryKey()
        {
            return RegistryFunctions.RegistryRoot;
        }

        /// <summary>
        /// Plain concatenation with no separator added, so subkey must begin with a backslash:
        /// GetRegistryKey(@"\Net2") gives SOFTWARE\Zalleren Access\Net2.
        /// </summary>
        public static string GetRegistryKey(string subkey)
        {
            return RegistryFunctions.RegistryRoot + subkey;
        }

        /// <summary>
        /// Deletes subkey, with everything below it, from the key at path under HKLM; a missing key
        /// is ignored.
        /// </summary>
        public static void DeleteRegistrySubKey(string path, string subkey)
        {
            try
            {
                // Opened writable because DeleteSubKeyTree needs write access to the parent; a
                // missing path gives null, and the null-conditional call then does nothing.
                using (RegistryKey target = Registry.LocalMachine.OpenSubKey(path, true))
                {
                    // Passing false means a missing subkey raises no exception; other failures,
                    // such as denied access, go to the catch below and are only logged.
                    target?.DeleteSubKeyTree(subkey, false);
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(@"RegistryFunctions.DeleteRegistrySubKey( path, subkey ) failed", ex);
            }
        }

        /// <summary>
        /// Has no try/catch, so failures reach the caller. A missing subkey is skipped, and the
        /// GetValue check keeps DeleteValue from being called for a value that is not there.
        /// </summary>
        public static void DeleteRegistryValue(RegistryKey key, string subkey, string name)
        {
            RegistryKey target = key.OpenSubKey(subkey, true);
            
            if (target != null)
            {
                if (target.GetValue(name) != null)
                    target.DeleteValue(name);

                target.Close();
            }
        }

        /// <summary>
        /// Reads a string array from the registry.
        /// </summary>
        /// <param name="subkey">The full subkey path</param>
        public static string[] ReadStringArrayFromRegistry(string subkey)
        {
            return ReadStringArrayFromRegistry(Registry.LocalMachine, subkey);
        }

        /// <summary>
        /// Reads a string array from the registry.
        /// </summary>
        public static string[] ReadStringArrayFromRegistry(RegistryKey key, string subkey)
        {
            // Runs before the try block, so a null key or subkey throws NullReferenceException to
            // the caller instead of being logged.
            _logger.Debug(@"Registry.ReadStringArrayFromRegistry( key = [" + key.ToString() + @"], subkey = [" + subkey.ToString());

            System.Collections.ArrayList result = new System.Collections.ArrayList();
            string val = string.Empty;

            try 
            {
                // Used here only to list value names; each value is then read again through
                // ReadStringFromRegistry, which opens the subkey once per name.
                RegistryKey filter_keys = key.OpenSubKey(subkey);

                if (filter_keys != null)
                {
                    string[] names = filter_keys.GetValueNames();

                    // --- Sort the filter names to get them into order (shorter first: Filter9 before Filter10) ---
                    Array.Sort(names, (a, b) => a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.Compare(a, b, StringComparison.CurrentCulture));

                    for (int i = 0; i < names.Length; i++)
                    {
                        // Non-string values fail the string cast inside ReadStringFromRegistry and
                        // come back empty, so they are dropped along with empty strings; the
                        // result can therefore be shorter than the number of values.
                        val = ReadStringFromRegistry(key, subkey, names[i]);
                        if (!string.IsNullOrEmpty(val))
                            result.Add(val);
                    }
                    filter_keys.Close();
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(@"RegistryFunctions.ReadStringArrayFromRegistry( key, subkey ) failed", ex);
            }
            // Never null: a missing subkey yields an empty array, and an exception returns
            // whatever was collected before it.
            return (string[])result.ToArray(typeof(string));
        }

        public static string ReadStringFromRegistry(string subkey, string name)
        {
            return RegistryFunctions.ReadStringFromRegistry(Registry.LocalMachine, subkey, name);
        }

        public static string ReadStringFromRegistry(RegistryKey key, string subkey, string name)
        {
            return RegistryFunctions.ReadStringFromRegistry(key, subkey, name, String.Empty);
        }

        public static string ReadStringFromRegistry(RegistryKey key, string subkey, string name, string defaultValue)
        {
            _logger.Debug(@"Registry.ReadStringFromRegistry( key = [" + key.ToString() + @"], subkey = [" + subkey.ToString() + @"], name = [" + name + @"] )");

            // Kept when the subkey or value is missing, and also when the cast below throws (for
            // example on a DWORD value), because the assignment never happens.
            string result = defaultValue;
            // -- Query from the registry -- 
            try
            {
                RegistryKey k = key.OpenSubKey(subkey);

                if (k != null)
                {
                    result = (string)k.GetValue(name, defaultValue);
                    k.Close();
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(@"RegistryFunctions.ReadStringFromRegistry( key, subkey, name ) failed", ex);
            }

            return result;
        }

        public static int ReadIntFromRegistry(string subkey, string name)
        {
            return RegistryFunctions.ReadIntFromRegistry(Registry.LocalMachine, subkey, name);
        }

        public static int ReadIntFromRegistry(RegistryKey key, string subkey, string name)
        {
            return RegistryFunctions.ReadIntFromRegistry(key, subkey, name, 0);
        }

        public static int ReadIntFromRegistry(RegistryKey key, string subkey, string name, int defaultValue)
        {
            _logger.Debug(@"Registry.ReadIntFromRegistry( key = [" + key.ToString() + @"], subkey = [" + subkey.ToString() + @"], name = [" + name + @"] )");

            int result = defaultValue;
            // -- Query from the registry --
            try
            {
                // Read-only open; the value is read whatever its registry kind and then parsed
                // from its text form.
                RegistryKey k = key.OpenSubKey(subkey);

                if (k != null)
                {
                    // A REG_SZ "42" and a DWORD 42 both give 42. An absent value parses back to
                    // defaultValue, but non-numeric text such as "abc" leaves 0, because TryParse
                    // overwrites result on failure.
                    int.TryParse(k.GetValue(name, defaultValue).ToString(), out result);
                    k.Close();
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(@"RegistryFunctions.ReadIntFromRegistry( key, subkey, name ) failed", ex);
            }

            return result;
        }

        public static long ReadLongFromRegistry(RegistryKey key, string subkey, string name)
        {
            return RegistryFunctions.ReadLongFromRegistry(key, subkey, name, 0);
        }

        public static long ReadLongFromRegistry(RegistryKey key, string subkey, string name, long defaultValue)
        {
            _logger.Debug(@"Registry.ReadLongFromRegistry( key = [" + key.ToString() + @"], subkey = [" + subkey.ToString() + @"], name = [" + name + @"] )");

            long result = defaultValue;
            // -- Query from the registry --
            try
            {
                RegistryKey k = key.OpenSubKey(subkey);

                if (k != null)
                {
                    // Works the same way as the int reader: QWORD, DWORD and numeric string values
                    // all parse, and unparsable text gives 0, not defaultValue.
                    long.TryParse(k.GetValue(name, defaultValue).ToString(), out result);
                    k.Close();
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(@"RegistryFunctions.ReadLongFromRegistry( key, subkey, name ) failed", ex);
            }

            return result;
        }

        public static bool ReadBooleanFromRegistry(string subkey, string name)
        {
            // Always reads under HKEY_LOCAL_MACHINE; unlike the other readers, there is no
            // overload that takes a base key.
            _logger.Debug(@"Registry.ReadBooleanFromRegistry(" + subkey.ToString() + @",  " + name);
            bool result = false;

            // -- Query from the registry --
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey);

                if (key != null)
                {
                    // Only the exact, case-sensitive text "True" yields true, which is the form
                    // WriteBooleanToRegistry writes; "true", "1" or a DWORD 1 all give false.
                    result = key.GetValue(name, string.Empty).ToString() == @"True" ? true : false;
                    key.Close();
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(@"RegistryFunctions.ReadBooleanFromRegistry failed", ex);
            }

            // -- Return as boolean type --
            return result;
        }


        public static string ReadDataPathFromRegistry()
        {
            string retStr = default;
            RegistryKey tempKey = default;

            // Reads the "Data Path" value under the root's \Authorise\Configuration subkey.
            tempKey = Registry.LocalMachine.OpenSubKey(GetRegistryKey(@"\Authorise\Configuration"));

            if ((tempKey != null))
            {
                try
                {
                    // A non-string value makes the cast throw, and retStr then stays null, so null
                    // is returned on that path.
                    retStr = (string)tempKey.GetValue("Data Path", string.Empty);
                }
                catch (Exception ex)
                {
                    _logger.Warn(@"ReadDataPathFromRegistry() failed", ex);
                }
                tempKey.Close();
            }
            else
            {
                _logger.Debug("tempKey is nothing");
                // retStr has not been assigned on this branch, so a missing key always returns an
                // empty string.
                if (retStr == null)
                {
                    retStr = string.Empty;
                }
            }

            return retStr;
        }

        /// <summary>
        /// Creates or Reads the site guid from the registry. It creates a new
        /// guid and sets the value in the registry if none is present.
        /// </summary>
        public static string ReadSiteGuidFromRegistry()
        {
            Guid guid;
            RegistryKey key = null;
            try
            {
                // Opened writable so that a generated guid can be stored. OpenSubKey does not
                // create the key, so if it is missing, key stays null and an empty string is
                // returned.
                key = Registry.LocalMachine.OpenSubKey(GetRegistryKey(@"\SecureNetConfig"), true);
            }
            catch (UnauthorizedAccessException uaex)
            {
                _logger.Warn(@"Unable to create/open registry key due to Access Rights. Attempting non-write option", uaex);
                // With only read access, the SetValue below throws and is logged; the generated
                // guid is returned without being saved, so each call can produce a different one.
                key = Registry.LocalMachine.OpenSubKey(GetRegistryKey(@"\SecureNetConfig"));
            }
            catch (Exception ex)
            {
                _logger.Error(@"ReadSiteGuidFromRegistry() success = false on opening SubKey", ex);
            }

            string result = string.Empty;
            
            _logger.Debug(@"ReadSiteGuidFromRegistry()");
            
            if (key != null)
            {
                try
                {
                    result = (string)key.GetValue("SiteGuid", string.Empty);
                }
                catch (Exception ex)
                {
                    _logger.Warn(@"RegistryFunctions.ReadSiteGuidFromRegistry() failed", ex);
                }

                // Covers both an absent value and an empty string stored under SiteGuid.
                if (string.IsNullOrEmpty(result))
                {
                    _logger.Warn("SiteGuid not defined - Generate one");
                    guid = Guid.NewGuid();
                    // Default format: 36 lowercase characters with hyphens.
                    result = guid.ToString();
                    try
                    {
                        key.SetValue("SiteGuid", result, RegistryValueKind.String);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(@"key.SetValue() failure", ex);
                    }
                }
                key.Close();
            }

            return result;
        }

        public static void WriteStringToRegistry(RegistryKey key, string subkey, string name, string value)
        {
            // CreateSubKey opens the subkey, or creates it, writable; a string passed to SetValue
            // is stored as REG_SZ.
            RegistryKey tempKey = key.CreateSubKey(subkey, true);
            tempKey.SetValue(name, value);
            tempKey.Close();
        }

        public static void WriteIntToRegistry(RegistryKey key, string subkey, string name, int value)
        {
            RegistryKey tempKey = key.CreateSubKey(subkey, true);
            // An int passed to SetValue is stored as REG_DWORD.
            tempKey.SetValue(name, value);
            tempKey.Close();
        }

        public static void WriteBooleanToRegistry(RegistryKey key, string subkey, string name, bool value)
        {
            RegistryKey tempKey = key.CreateSubKey(subkey, true);
            // Stored as text so that ReadBooleanFromRegistry, which compares against "True", reads
            // it back.
            tempKey.SetValue(name, value ? @"True" : @"False");
            tempKey.Close();
        }

        public static void WriteStringArrayToRegistry(RegistryKey key, string subkey, string nameRoot, string[] values)
        {
            // Leaves existing values in place: after writing two values over an earlier list of
            // three, Filter3 is still there and is read back by ReadStringArrayFromRegistry.
            WriteStringArrayToRegistry(key, subkey, nameRoot, values, false);
        }

        public static void WriteStringArrayToRegistry(RegistryKey key, string subkey, string nameRoot, string[] values, bool deleteExisting)
        {
            // --- Pack the filter names into registry ---
            RegistryKey filter_keys = key.CreateSubKey(subkey, true);
            string entryName = string.Empty;

            // --- Delete existing values if necessary ---
            if (deleteExisting)
            {
                // Removes every value in the subkey, not only those whose names start with
                // nameRoot.
                string[] names = filter_keys.GetValueNames();
                for (int j = 0; j < names.Length; j++)
                {
                    filter_keys.DeleteValue(names[j]);
                }
            }

            // --- Store the filters ---
            for (int i = 0; i < values.Length; i++)
            {
                // Numbering starts at 1: nameRoot "Filter" with three values writes Filter1,
                // Filter2 and Filter3. The invariant culture keeps the digits in plain ASCII.
                entryName = nameRoot + (i + 1).ToString( CultureInfo.InvariantCulture);
                filter_keys.SetValue(entryName, values[i]);
            }
            filter_keys.Close();
        }
        #endregion

        #region Export Registry
        /// <summary>
        /// Returns the .reg-style text of the key and all of its descendants. The result is empty
        /// when the subkey is missing or the open fails, and it starts directly at the first
        /// bracketed key line.
        /// </summary>
        public static string ExportKey(RegistryKey key, string subkey)
        {
            string txt = string.Empty;
            try
            {
                RegistryKey reg = key.OpenSubKey(subkey);

                if (reg != null)
                {
                    // -- Write parent key first --
                    RegistryToText(reg, ref txt);
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(string.Format(CultureInfo.InvariantCulture, "ExportKey({0}, {1})", key, subkey), ex);
            }

            return txt;
        }

        /// <summary>
        /// Writes out the contents of a registry key to the specified text.
        /// </summary>
        private static void RegistryToText(RegistryKey reg, ref string text)
        {
            // Each call builds one section, made of the bracketed key name, one line per value and
            // a blank line. The section is appended to the shared text before the recursion, so
            // parents always come before their children.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // -- Add indicator for User or Machine level --
            sb.AppendLine("[" + reg.Name + "]");

            try
            {
                // An empty value name is the key's default value, which is written as @ instead of
                // a quoted name.
                string[] keyArray = reg.GetValueNames();

                // -- Write values in the current key --
                for (int i = 0; i < keyArray.Length; i++)
                {
                    string valStr = string.Empty;
                    Microsoft.Win32.RegistryValueKind valueType;

                    // Expandable strings are exported as stored, not with their variables expanded.
                    object valObj = reg.GetValue(keyArray[i], null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    valueType = reg.GetValueKind(keyArray[i]);

                    switch (valueType)
                    {
                        // -- Binary values need to be covnverted to hex --
                        case RegistryValueKind.Binary:
                            valStr = "hex:";

                            // For example, the bytes 0x01, 0xAB give hex:01,ab.
                            valStr += FormatBytes((byte[])(valObj));

                            if (string.IsNullOrEmpty(keyArray[i]))
                                sb.AppendLine("@=" + valStr);
                            else
                                sb.AppendLine("\"" + keyArray[i] + "\"=" + valStr);
                            break;

                        // Both kinds are written as hex of their UTF-16LE bytes, followed by a
                        // two-byte null terminator.
                        case RegistryValueKind.ExpandString:
                        case RegistryValueKind.MultiString:
                            // -- Multistrings can take different binary formats
                            byte[] data = null;

                            // -- Single string --
                            if (valObj.GetType() == typeof(string))
                            {
                                // hex(2) and hex(7) hold the value's UTF-16LE bytes, as the
                                // "Windows Registry Editor Version 5.00" format expects.
                                data = System.Text.Encoding.Unicode.GetBytes(valObj.ToString());
                                // Because of DoNotExpandEnvironmentNames, an expandable string
                                // arrives unexpanded: "%A%" gives 25,00,41,00,25,00, and the
                                // terminator added below makes it ...,25,00,00,00.
                                valStr = FormatBytes(data);
                            }
                            // -- String or it is not one of ours --
                            else if (valObj.GetType() == typeof(string[]))
                            {
                                // Each string gets its own 00,00 terminator, and the terminator
                                // added below then ends the list: ["a","b"] gives
                                // 61,00,00,00,62,00,00,00,00,00.
                                string[] values = (string[])(valObj);

                                for (int j = 0; j < values.Length; j++)
                                {
                                    string tempStr = values[j];

                                    // -- Add comma seperator after the previous string's null --
                                    if (!string.IsNullOrEmpty(valStr))
                                        valStr += @",";

                                    // -- Assume the values are valid strings
                                    data = System.Text.Encoding.Unicode.GetBytes(tempStr);

                                    // -- Encode the data bytes --
                                    valStr += FormatBytes(data);

                                    // -- Terminate each string --
                                    valStr += data.Length > 0 ? @",00,00" : @"00,00";
                                }
                            }
                            else
                            {
                                // Any other object is assumed to be a byte array; a failed cast is
                                // caught by the outer catch, which stops writing the remaining
                                // values of this key.
                                data = (byte[])(valObj);
                                valStr = FormatBytes(data);
                            }

                            // -- Add terminating null --
                            if (!string.IsNullOrEmpty(valStr))
                                valStr += @",00,00";

                            if (valueType == RegistryValueKind.ExpandString)
                                valStr = "hex(2):" + valStr;
                            else if (valueType == RegistryValueKind.MultiString)
                                valStr = "hex(7):" + valStr;

                            if (string.IsNullOrEmpty(keyArray[i]))
                                sb.AppendLine("@=" + valStr);
                            else
                                sb.AppendLine("\"" + keyArray[i] + "\"=" + valStr);
                            break;

                        // Eight lowercase hex digits: 255 gives dword:000000ff and -1 gives
                        // dword:ffffffff.
                        case RegistryValueKind.DWord:
                            if (string.IsNullOrEmpty(keyArray[i]))
                                sb.AppendLine("@=dword:" + string.Format(CultureInfo.InvariantCulture, "{0:x8}", valObj));
                            else
                                sb.AppendLine("\"" + keyArray[i] + "\"=dword:" + string.Format(CultureInfo.InvariantCulture, "{0:x8}", valObj));
                            break;

                        case RegistryValueKind.String:
                            valStr = valObj.ToString();

                            // -- Comply with the .reg format by replacing 
                            // -- '\' with '\\' and '"' with '\"' --
                            valStr = valStr.Replace(@"\", @"\\");
                            valStr = valStr.Replace("\"", "\\\"");

                            if (string.IsNullOrEmpty(keyArray[i]))
                                sb.AppendLine("@=" + "\"" + valStr + "\"");
                            else
                                sb.AppendLine("\"" + keyArray[i] + "\"=\"" + valStr + "\"");
                            break;

                        // -- Don't know how to export this value --
                        default:
                            // Kinds such as QWord or None produce no output line and are only
                            // logged.
                            _logger.Error(@"Unknown registry value type: " + reg.GetValueKind(keyArray[i]).ToString());
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here ends the value loop, but the header and the values already
                // written are still appended below.
                _logger.Warn(string.Format(CultureInfo.InvariantCulture, @"Failed to get values in key [{0}]", reg.Name), ex);
            }

            sb.AppendLine();
            text += sb.ToString();

            // --- Get each of the subkeys and call this function recursively ---
            string[] names = reg.GetSubKeyNames();
            for (int i = 0; i < names.Length; i++)
            {
                try
                {
                    // If a child can no longer be opened, OpenSubKey gives null, and reading
                    // reg.Name in the recursive call throws; that exception is caught here and
                    // logged.
                    RegistryToText(reg.OpenSubKey(names[i]), ref text);
                }
                catch (Exception ex)
                {
                    _logger.WarnFormat(@"Failed to get subkey[{0}] due to error: {1}", names[i], ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds comma-separated, two-digit lowercase hex, and returns an empty string for an
        /// empty array.
        /// </summary>
        private static string FormatBytes(byte[] b)
        {
            string retVal = string.Empty;

            for (int i = 0; i < b.Length; i++)
            {
                // -- Write the comma to seperate bytes but not on first byte --
                if (!string.IsNullOrEmpty(retVal))
                    retVal += @",";

                // -- Write continuation code after 25 bytes to keep line lengths valid --
                if ((i + 1) % 25 == 0)
                    retVal += @"\" + Environment.NewLine + @"  ";

                // -- Write individual bytes in hex format --
                retVal += b[i].ToString("x2", CultureInfo.InvariantCulture);
            }

            return retVal;
        }
        #endregion
    }
}
