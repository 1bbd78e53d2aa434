namespace Zalleren.Net2.CommsServerUtils
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.IO;

	using log4net;

	using Zalleren.Net2.Utils;

	/// <summary>
	/// Imports PNG files from the data folder into the database at startup, deleting each file only
	/// after its import succeeds.
	/// </summary>
	public static class FolderWatch
	{
		private static readonly log4net.ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private static string _folder;

		/// <summary>
		/// Runs the user images first, then the site graphics, then the password re-encryption; a
		/// database that is not ready makes any of these throw.
		/// </summary>
		public static void InitialRun(string folder)
		{
			UserImages(folder);
			SiteGraphicsImages(folder);

			PasswordEncryption();
		}

		/// <summary>
		/// Every row still in the legacy hex form is decoded and written back encrypted; a row that
		/// already reads as Rijndael text was converted on an earlier startup and is left as it is.
		/// </summary>
		private static void PasswordEncryption()
		{
			logger.InfoFormat("Checking for unencrypted passwords");

			if (!DataProvider.DatabaseReady())
			{
				throw new Exception("Data provider not ready");
			}

			var ds = DataProvider.GetDataSet("SELECT * FROM t_AcuUsernamePassword");
			if (ds != null && ds.Tables.Count > 0)
			{
				try
				{
					// One bad row stops the loop; rows already updated stay updated and the rest
					// are left for the next run.
					foreach (DataRow row in ds.Tables[0].Rows)
					{
						var username = Convert.ToInt32(row["U/N"]);
						if (IsRijndaelText(row["Password"].ToString()))
						{
							continue;
						}

						logger.InfoFormat("Secured password {0}", username);

						var pw = row["Password"].ToString();
						var auth = row["AKAY"].ToString();

						// The legacy value must be an even-length hex string, because
						// DecryptFromText reads it two characters at a time.
						var encpw = Net2Encryption.RijndaelEncrypt(DecryptFromText(pw));
						var encauth = Net2Encryption.RijndaelEncrypt(DecryptFromText(auth));

						DataProvider.ExecuteNonQuery(
							"UPDATE t_AcuUsernamePassword SET Password ='" + encpw + "', [AKAY] = '" + encauth +
							"' WHERE [U/N] = " + username);
					}
				}
				catch (Exception ex)
				{
					logger.Error("Exception decrypting and storing plain text passwords.", ex);
				}
			}
			else
			{
				throw new Exception("Unable to check for plain text passwords!");
			}
		}

		/// <summary>
		/// Do the site graphics images
		/// </summary>
		/// <param name="folder">The folder to check</param>
		private static void SiteGraphicsImages(string folder)
		{
			byte[] fileData;
			string hash;
			SqlParameter[] parameters;

			if (!Directory.Exists(folder))
			{
				return;
			}

			// set the folder to the standard location
			_folder = SetSiteGraphicsFolder(folder);

			if (!DataProvider.DatabaseReady())
			{
				throw new Exception("Data provider not ready");
			}

			if (!Directory.Exists(_folder))
			{
				return;
			}

			// filter out the non-png's
			var files = (string[])Directory.GetFiles(_folder, "*.png").Clone();

			for (var i = 0; i < files.Length; i++)
			{
				var fullfilename = files[i];

				var removeFile = false;
				try
				{
					var fn = Path.GetFileName(fullfilename);

					logger.InfoFormat("Inserting site graphics image {0}", fn);

					fileData = GetFileData(fn);
					hash = ImageFunctions.GetFileHash(fileData);

					parameters = new[]
					{
						new SqlParameter("@filename", fn), new SqlParameter("@file", fileData),
						new SqlParameter("@hash", hash)
					};

					// A result of 0 from the procedure means success; any other value leaves the
					// file on disk so it is tried again on the next run.
					removeFile = DataProvider.ExecuteScalar("p_SiteGraphicsDocumentsImport", parameters) == 0;
				}
				catch (Exception ex)
				{
					logger.Info(ex.Message, ex);

					removeFile = false;
				}

				if (!removeFile)
				{
					continue;
				}

				try
				{
					// Clearing the read-only flag first stops File.Delete from failing on
					// read-only files.
					File.SetAttributes(fullfilename, FileAttributes.Normal);
					File.Delete(fullfilename);
				}
				catch (Exception ex)
				{
					logger.Error("Exception removing file", ex);
				}
			}
		}

		/// <summary>
		/// Process user pictures
		/// </summary>
		/// <param name="folder">The folder</param>
		private static void UserImages(string folder)
		{
			byte[] fileData;
			string hash;
			SqlParameter[] parameters;

			if (!Directory.Exists(folder))
			{
				return;
			}

			// set the folder to the standard location
			_folder = SetFolder(folder);

			if (!DataProvider.DatabaseReady())
			{
				throw new Exception("Data provider not ready");
			}

			if (!Directory.Exists(_folder))
			{
				return;
			}

			// filter out the non-png's
			var files = (string[])Directory.GetFiles(_folder, "*.png").Clone();

			for (var i = 0; i < files.Length; i++)
			{
				var fullfilename = files[i];

				var removeFile = false;
				try
				{
					var fn = Path.GetFileName(fullfilename);

					logger.InfoFormat("Inserting user image {0}", fn);

					fileData = GetFileData(fn);
					hash = ImageFunctions.GetFileHash(fileData);

					parameters = new[]
					{
						new SqlParameter("@username", fn), new SqlParameter("@image", fileData),
						new SqlParameter("@hash", hash)
					};

					// The file name, extension included, is passed as the user name; the procedure
					// decides how to match it.
					removeFile = DataProvider.ExecuteScalar("p_auimporter", parameters) == 0;
				}
				catch (Exception ex)
				{
					logger.Info(ex.Message, ex);

					removeFile = false;
				}

				if (!removeFile)
				{
					continue;
				}

				try
				{
					File.SetAttributes(fullfilename, FileAttributes.Normal);
					File.Delete(fullfilename);
				}
				catch (Exception ex)
				{
					logger.Error("Exception removing file", ex);
					logger.Info(ex.Message, ex);
				}
			}
		}

		public static void ClearTempFolder()
		{
			// Any failure while deleting ends the clear and passes the exception to the caller.
			var tempfolder = Net2Settings.DataPath;
			tempfolder = Path.Combine(tempfolder, @"Temp\");

			if (!Directory.Exists(tempfolder))
			{
				return;
			}

			var files = Directory.GetFiles(tempfolder);
			foreach (var file in files)
			{
				File.SetAttributes(file, FileAttributes.Normal);
				File.Delete(file);
			}
		}

		private static string SetFolder(string folder)
		{
			if (!string.IsNullOrEmpty(folder))
			{
				// A folder without a trailing backslash gets one before "UserImages", so
				// "C:\Data" becomes "C:\Data\UserImages\".
				if (!folder.EndsWith(@"UserImages\"))
				{
					return Path.Combine(folder, @"UserImages\");
				}

				return folder;
			}

			return "";
		}

		private static string SetSiteGraphicsFolder(string folder)
		{
			if (!string.IsNullOrEmpty(folder))
			{
				return Path.Combine(folder, @"SiteGraphics\");
			}

			return "";
		}

		/// <summary>
		/// Get the file data
		/// </summary>
		/// <param name="filename">The filename</param>
		/// <returns>The file data for the file as an array of bytes</returns>
		private static byte[] GetFileData(string filename)
		{
			byte[] fileData;
			try
			{
				// The existence check uses Path.Combine while the open uses plain joining, so both
				// agree only when _folder ends in a backslash, as both folder helpers ensure.
				if (File.Exists(Path.Combine(_folder, filename)))
				{
					using (var file = new FileStream(_folder + filename, FileMode.Open, FileAccess.Read))
					{
						using (var br = new BinaryReader(file))
						{
							fileData = br.ReadBytes((int)file.Length);
						}
					}
				}
				else
				{
					// A missing or unreadable file gives an empty array, not an exception, and
					// that empty array is still sent to the import.
					fileData = new byte[0];
				}
			}
			catch (Exception ex)
			{
				logger.Error("Exception getting file data", ex);

				fileData = new byte[0];
			}

			return fileData;
		}

		#region - DECRYPTION METHODS -

		/// <summary>
		/// Whether a stored value already reads as Rijndael text, the form PasswordEncryption writes
		/// </summary>
		/// <param name="inString">The stored value</param>
		/// <returns>True when the value decrypts</returns>
		private static bool IsRijndaelText(string inString)
		{
			try
			{
				Net2Encryption.RijndaelDecrypt(inString);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Decrypt from a hexadecimal string
		/// </summary>
		/// <param name="inString">The ciphertext</param>
		/// <returns></returns>
		public static string DecryptFromText(string inString)
		{
			var outStr = "";
			// Each pair of characters becomes one character, so "4142" gives "AB"; an odd length
			// throws on the last Substring.
			for (var i = 0; i < inString.Length; i += 2)
			{
				Console.WriteLine(HexToInt(inString.Substring(i, 1)) * 16 + HexToInt(inString.Substring(i + 1, 1)));
				outStr += char.ConvertFromUtf32(HexToInt(inString.Substring(i, 1)) * 16 + HexToInt(inString.Substring(i + 1, 1)));
			}

			return Decrypt(outStr);
		}

		/// <summary>
		/// Decrypt an encrypted string
		/// </summary>
		/// <param name="inValue">The string</param>
		/// <returns>The decrypted string</returns>
		public static string Decrypt(string inValue)
		{
			int b;
			var len = inValue.Length;
			// For example, a length of 5 gives 25 % 16 = 9, which is mixed into the last character
			// on the forward pass and the first on the backward pass.
			var sumc = (len * len) % 16;
			var i = 0;

			// The forward pass changes each character using its right-hand neighbour, which has
			// not been changed yet, while the backward pass uses its left-hand neighbour, which
			// has been changed, so the two loops must run in this order.
			while (i < len)
			{
				b = char.Parse(inValue.Substring(i, 1));
				if (i == len - 1)
				{
					b = sumc ^ b;
				}
				else
				{
					b = char.Parse(inValue.Substring(i + 1, 1)) ^ b;

					b = i ^ b;
				}

				b ^= len;
				inValue = inValue.Substring(0, i) + char.ConvertFromUtf32(b).ToString() + inValue.Substring(i + 1);

				i++;
			}

			i = len - 1;

			while (i >= 0)
			{
				b = char.Parse(inValue.Substring(i, 1));
				if (i == 0)
				{
					b = sumc ^ b;
				}
				else
				{
					b = char.Parse(inValue.Substring(i - 1, 1)) ^ b;

					b = i ^ b;
				}

				b ^= len;
				inValue = inValue.Substring(0, i) + char.ConvertFromUtf32(b).ToString() + inValue.Substring(i + 1);

				i--;
			}

			return inValue.Trim();
		}

		/// <summary>
		/// Convert a hex number to an integer
		/// </summary>
		/// <param name="inString">The hex number</param>
		/// <returns>The integer value of the number</returns>
		private static int HexToInt(string inString)
		{
			int value;
			if (int.TryParse(inString, out value))
			{
				return value;
			}

			// Only uppercase A to F give 10 to 15; lowercase letters give values above 15.
			return System.Text.Encoding.ASCII.GetBytes(inString)[0] - System.Text.Encoding.ASCII.GetBytes("A")[0] + 10;
		}

		#endregion
	}

}
