/*
 * Reads and writes the card designer's SQL Server data: card templates, general images, per-user
 * and system settings, custom field names, and user and department rows for live previews.
 * Initialise sets a static connection string once and test-opens it. Each later instance builds
 * its own SqlConnection from that string, and each query method opens it, runs one command or
 * stored procedure, and closes it in a finally block. Most reads log failures and return an empty
 * table, list or string. SaveTemplate and SaveSetting log and rethrow, while the image save and
 * delete wrap errors in a new exception. SaveGeneralImage derives an image id from a SHA-1 hash of
 * the image bytes and its name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Security.Cryptography;
using System.Reflection;
using System.IO;
using System.Drawing;

using log4net;

namespace Zalleren.Net2.CardDesigner
{
	public class DataAccess
	{
		/// <summary>
		/// Stored in the Username column for settings shared by all users. GetSetting and
		/// SaveSetting use it when userSetting is false, and GetSystemSettingsAvailable lists only
		/// these rows.
		/// </summary>
		private const string SYSTEM_USERNAME = "SYSTEM";
		
		private const string CARD_DESIGNER_APPLICATION = "CardDesignerApplication";

		/// <summary>
		/// Public setting names for callers to pass to GetSetting and SaveSetting; none is read
		/// within this class.
		/// </summary>
		public const string CONFIG_SETTING_NAME = "Configuration";
		public const string TOOLBOX_SETTING_NAME = "ToolboxItems";
		public const string FORMAT_SETTING_NAME = "FormatScripts";
		public const string TEMPLATE_SIZE_NAME = "TemplateSizes";

		public const string CONNECTION_STRING_NAME = "ConnectionString";

		/// <summary>
		/// Column names returned by GetTemplateList; the name column becomes that table's primary
		/// key.
		/// </summary>
		public const string CARD_TEMPLATE_NAME_FIELD = "TemplateName";
		public const string CARD_TEMPLATE_ID_FIELD = "CardId";
		public const string NAME = CARD_TEMPLATE_NAME_FIELD;

		private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Built in the constructor and opened and closed around each command, so an instance holds
		/// no open connection between calls. Calls on one instance must not overlap, because
		/// opening an already open SqlConnection throws.
		/// </summary>
		private SqlConnection _connection;
		/// <summary>
		/// Static and shared by every instance. It is null until Initialise runs, and while it is
		/// null the constructor throws.
		/// </summary>
		private static string _connectionString = null;

		public DataAccess()
		{
			// The throw for a missing connection string is caught just below as well, so it also
			// comes out wrapped in the connection message, with null shown as an empty string.
			try
			{
				if(_connectionString != null)
					_connection = new SqlConnection(_connectionString);
				else
					throw new Exception("Error: Card designer not initialised");
			}
			catch(Exception e)
			{
				// Copied first so that stripping credentials for the message leaves the stored
				// string unchanged; the SqlConnection constructor throws when the string cannot be
				// parsed.
				string safeConnectionString = _connectionString;
				CheckConnectionString(ref safeConnectionString);
				throw new Exception ("Error: Card designer unable to connect using connection string: " + safeConnectionString, e);
			}
		}

		/// <summary>
		/// Drops every ';'-separated segment that begins, after leading spaces, with "integrated",
		/// "password" or "pwd", ignoring case, and keeps the rest in order. For example, "Server=a;Password=x;Database=b" becomes
		/// "Server=a;Database=b". A null string is left as it is.
		/// </summary>
		public static void CheckConnectionString( ref string connectionString)
		{
			if(connectionString != null)
			{
				List<string> newStrings = new List<string>();
				string[] strings = connectionString.Split(';');
				for( int i = 0; i < strings.Length; i ++)
				{
					string stringPart = strings[i];
					string keyPart = stringPart.TrimStart();
					// Only the start of each segment is tested, so "Integrated Security=SSPI" and
					// " PWD=x" are dropped while "User ID=u" is kept.
					if(!keyPart.StartsWith("integrated", StringComparison.CurrentCultureIgnoreCase))
						if(!keyPart.StartsWith("password", StringComparison.CurrentCultureIgnoreCase) && !keyPart.StartsWith("pwd", StringComparison.CurrentCultureIgnoreCase))
							newStrings.Add(stringPart);
				}
				connectionString = string.Join(";",newStrings);
			}
		}

		public static bool Initialise(string connectionString)
		{
			// Stored before the test, so it stays set even when the test fails and false is
			// returned, and later constructors will still use it.
			_connectionString = connectionString;
			try
			{
				DataAccess dataAccess = new DataAccess();
				// Opens and closes a connection once; any failure, whether from the constructor or
				// from Open, becomes false with nothing logged.
				dataAccess.TestOpen();
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Hashes the file bytes followed by the ASCII bytes of the lower-cased name, so the same
		/// image saved under names that differ only in case gets the same id.
		/// </summary>
		private static string GetFileHash(byte[] fileData, string filename)
		{
			string str = "";
			ASCIIEncoding ascii = new ASCIIEncoding();
			byte[] nameData = ascii.GetBytes(filename.ToLower());

			byte[] totalData = new byte[nameData.GetLength(0) + fileData.GetLength(0)];
			fileData.CopyTo(totalData,0);
			nameData.CopyTo(totalData,fileData.GetLength(0));

			try
			{
				SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
				byte[] shaData = sha.ComputeHash(totalData);

				char c = Convert.ToChar("0");
				// The loop runs k from 1 to Length - 1 and formats byte k - 1, so of SHA-1's 20
				// bytes the first 19 are written as two lower-case hex digits each. A dash follows
				// every fifth byte, giving 38 hex digits in groups of 10, 10, 10 and 8.
				for ( int k = 1; k < shaData.Length; k++ )
				{
					str = str + Convert.ToString(shaData[k-1],16).PadLeft(2,c);
					if ((k % 5 == 0) && (k != shaData.Length))
						str = str + "-";
				}
			}
			catch( Exception err)
			{
				// On a hashing failure the error is logged and the id comes back as an empty
				// string.
				_logger.Error(err);
				str = "";
			}
			return str;

		}

		/// <summary>
		/// Lower-cases the text, upper-cases the first letter of each space-separated word and
		/// appends a space after every word. For example, "JOHN  smith" becomes "John  Smith ",
		/// keeping the double space and adding a trailing one. A null value throws.
		/// </summary>
		public static string CaseCorrect(string value)
		{
			string val = value.ToLower();
			string[] words = val.Split(new char[]{' '});
			string result = String.Empty;
			
			foreach(string word in words)
			{
				if(word.Length > 1)
					result += word.Substring(0,1).ToUpper() + word.Substring(1).ToLower() + " ";
				else if (word.Length > 0)
					result += word.Substring(0,1).ToUpper() + " ";
				else
					result += " ";
			}
			return result;
		}

        /// <summary>
        /// Exceptions from Open propagate, and Initialise relies on that to report failure.
        /// </summary>
        public void TestOpen()
        {
            _connection.Open();
            _connection.Close();
        }

		/// <summary>
		/// Lists the distinct setting names stored for SYSTEM. The connection is opened before the
		/// try, so an open failure reaches the caller, while a query failure is logged and returns
		/// whatever names were read so far.
		/// </summary>
		public ArrayList GetSystemSettingsAvailable()
		{
			ArrayList returnData = new ArrayList();
			SqlParameter param = null; 
			_connection.Open();
			try
			{
				SqlCommand cmd = new SqlCommand("SELECT DISTINCT SettingName FROM dbo.Setting WHERE Username = @Username");
				cmd.CommandType = CommandType.Text;
				cmd.Connection = _connection;
				param = new SqlParameter("Username",SYSTEM_USERNAME);
				cmd.Parameters.Add(param);
				SqlDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					returnData.Add(reader[0].ToString());
				}
			}
			catch (Exception err)
			{
				_logger.Error(err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}		
			return returnData;
		}

		/// <summary>
		/// Deletes every template row with that name. A missing name affects no rows, and failures
		/// are only logged, so the caller is not told whether anything was deleted.
		/// </summary>
		public void DeleteTemplate(string templateName)
		{
			SqlParameter param = null; 

			try
			{
				_connection.Open();
				SqlCommand sqlCommand = new SqlCommand("DELETE dbo.PredefinedCardTemplate WHERE TemplateName = @TemplateName");
				sqlCommand.CommandType = CommandType.Text;
				sqlCommand.Connection = _connection;
				param = new SqlParameter("TemplateName",templateName);
				sqlCommand.Parameters.Add(param);

				sqlCommand.ExecuteNonQuery();
			}
			catch (Exception err)
			{
				_logger.Error(err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}		
		}

		/// <summary>
		/// Returns CardId and TemplateName sorted by name and keyed on TemplateName, so callers can
		/// look a row up with Rows.Find. On failure the error is logged and the table returned may
		/// be empty.
		/// </summary>
		public DataTable GetTemplateList() 
		{
			DataTable templateList = new DataTable();	
			try
			{
				_connection.Open();
				SqlDataAdapter dataAdapter = new SqlDataAdapter(new SqlCommand("SELECT CardId, TemplateName FROM dbo.PredefinedCardTemplate ORDER BY TemplateName") { CommandType = CommandType.Text, Connection = _connection});
				dataAdapter.Fill(templateList);
				templateList.PrimaryKey = new DataColumn[1] { templateList.Columns[CARD_TEMPLATE_NAME_FIELD] };
			}
			catch(Exception err)
			{
				_logger.Error(err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}
			return templateList;
		}

		/// <summary>
		/// Returns the custom field's name, or an empty string when no row matches or the query
		/// fails. Returning from inside the try still runs the finally block, which closes the
		/// connection and with it the reader.
		/// </summary>
		public string GetUserFieldName(int id)
		{
			SqlParameter userIdParam = null; 
			DataTable trueFormatDataTable = new DataTable();
			try
			{
				_connection.Open();
				SqlCommand sqlCommand = new SqlCommand("SELECT CustomFieldName FROM CustomField WHERE CustomFieldId = @CustomFieldId");
				sqlCommand.CommandType = CommandType.Text;
				userIdParam = new SqlParameter("CustomFieldId",id);
				sqlCommand.Parameters.Add(userIdParam);
				sqlCommand.Connection = _connection;
				sqlCommand.CommandType = CommandType.Text;
				SqlDataReader dataReader = sqlCommand.ExecuteReader();
				if(dataReader.Read())
				{
					return dataReader["CustomFieldName"].ToString();
				}
			}
			catch(Exception err)
			{
				_logger.Error(err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// When no template has that name, ExecuteScalar returns null and calling ToString on it
		/// throws. The catch logs that and the empty string is returned, the same as for a database
		/// error.
		/// </summary>
		public string GetTemplate(string templateName)
		{	
			SqlParameter param = null; 
			string template = string.Empty;
			try
			{
				_connection.Open();
				SqlCommand sqlCommand = new SqlCommand("select TemplateValue from PredefinedCardTemplate where TemplateName = @TemplateName");
				sqlCommand.CommandType = CommandType.Text;
				param = new SqlParameter("TemplateName",templateName);
				sqlCommand.Parameters.Add(param);
				sqlCommand.Connection = _connection;
				template = sqlCommand.ExecuteScalar().ToString();
			}
			catch(Exception err)
			{
				_logger.Error(err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}
			return template;
		}

		/// <summary>
		/// Deletes through a stored procedure. Any failure is wrapped in a new exception whose
		/// message is formatted with the image id, and the connection is still closed.
		/// </summary>
		public void DeleteGeneralImage(string imageId)
		{	
			try
			{
				SqlCommand sqlCommand = new SqlCommand("pda_DeleteGeneralImage");
				sqlCommand.CommandType = CommandType.StoredProcedure;

				_connection.Open();
				sqlCommand.Connection = _connection;

				SqlParameter imageIdParam = new SqlParameter("ImageId", imageId);

				sqlCommand.Parameters.Add(imageIdParam);

				sqlCommand.ExecuteNonQuery();
				sqlCommand.Parameters.Clear();
			}
			catch(Exception err)
			{
				throw new Exception(String.Format(DataAccessMessages.DESIGNER_DELETE_IMAGE_ERROR,imageId),err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}
		}
		
		/// <summary>
		/// Saves the bitmap to a temporary file and reads the bytes back, so the stored data is the
		/// bitmap's encoded file form. The returned id is the hash of those bytes and the name, for
		/// later GetGeneralImage or DeleteGeneralImage calls.
		/// </summary>
		public string SaveGeneralImage(string imageName, Bitmap bmpReduced)
		{
			SqlParameter param;
			string hexId = null;
			try
			{
				SqlCommand sqlCommand = new SqlCommand("pda_SaveGeneralImage");
				sqlCommand.CommandType = CommandType.StoredProcedure;
				
				_connection.Open();
				sqlCommand.Connection = _connection;

				param = new SqlParameter("ImageName",imageName);

				sqlCommand.Parameters.Add(param);
				
				string filename = Path.GetTempFileName();
				
				bmpReduced.Save(filename);
					
				FileStream fReader = new FileStream(filename,System.IO.FileMode.Open,System.IO.FileAccess.Read);
				
				byte[] fileData = new byte[fReader.Length];

				fReader.Read(fileData,0,fileData.Length);			

				fReader.Close();

				// Sent as an Image-typed parameter sized to the byte count. The arguments after
				// the direction are plain defaults for nullability, precision, scale, source
				// column and row version.
				param = new SqlParameter("ImageData", System.Data.SqlDbType.Image, fileData.Length, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), ((string)(null)), System.Data.DataRowVersion.Current, fileData);

				sqlCommand.Parameters.Add(param);
				
				// Computed after the bytes are read, so the id depends on the encoded file content
				// as well as the lower-cased name; GetFileHash sets its format.
				hexId = DataAccess.GetFileHash(fileData, imageName);

				param = new SqlParameter("ImageId", hexId);
				sqlCommand.Parameters.Add(param);
				
				sqlCommand.ExecuteNonQuery();
				sqlCommand.Parameters.Clear();
					
				File.Delete(filename);;

			}
			catch(Exception err)
			{
				throw new Exception(String.Format(DataAccessMessages.DESIGNER_SAVE_IMAGE_ERROR,imageName),err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}
			return hexId;
		}

		/// <summary>
		/// data must be a byte array, or the cast throws. The result is null when the decoded image
		/// is not a Bitmap.
		/// </summary>
		public static Bitmap BitmapFromField(object data)
		{
			Bitmap d = null;

			Image image = System.Drawing.Image.FromStream(new System.IO.MemoryStream((byte[])data));
			if(image != null)
				d = image as Bitmap;
			return d;
		}

		/// <summary>
		/// Runs pda_GetGeneralImage for the id and returns its rows as a table; failures are logged
		/// and an empty table is returned.
		/// </summary>
		public DataTable GetGeneralImage(string imageId)
		{
			SqlParameter param = null; 
			DataTable trueFormatDataTable = new DataTable();
			try
			{
				_connection.Open();
				SqlCommand sqlCommand = new SqlCommand("pda_GetGeneralImage"); 
				sqlCommand.CommandType = CommandType.StoredProcedure;
				param = new SqlParameter("ImageId",imageId);
				sqlCommand.Parameters.Add(param);
				sqlCommand.Connection = _connection;
				SqlDataAdapter dataAdapter = new SqlDataAdapter(sqlCommand);
				dataAdapter.Fill(trueFormatDataTable);
			}
			catch(Exception err)
			{
				_logger.Error(err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}
			return trueFormatDataTable;
		}

		/// <summary>
		/// Saves through a stored procedure and ignores the result of ExecuteScalar.
		/// </summary>
		public void SaveTemplate(string templateName, string templateValue)
		{	
			SqlParameter param = null; 

			try
			{
				_connection.Open();
				SqlCommand sqlCommand = new SqlCommand("pda_SavePredefinedCardTemplate"); 
				sqlCommand.CommandType = CommandType.StoredProcedure;
				param = new SqlParameter("TemplateName",templateName);
				sqlCommand.Parameters.Add(param);
				param = new SqlParameter("TemplateValue",templateValue);
				sqlCommand.Parameters.Add(param);

				sqlCommand.Connection = _connection;
				sqlCommand.ExecuteScalar();
			}
			catch (Exception err)
			{
				// Logged and thrown again, so the caller knows the template was not saved.
				_logger.Error(err);
				throw;
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}
		}

		/// <summary>
		/// Each row has UserId and a Name made of the first and last names joined by one space;
		/// failures are logged and an empty table is returned.
		/// </summary>
		public DataTable GetAllUsers() 
		{
			DataTable trueFormatDataTable = new DataTable();	
			try
			{
				_connection.Open();
				SqlDataAdapter dataAdapter = new SqlDataAdapter();
				dataAdapter.SelectCommand = new SqlCommand();
				dataAdapter.SelectCommand.Connection = _connection;
				dataAdapter.SelectCommand.CommandText = "SELECT UserId, FirstName + ' ' + LastName 'Name' FROM User1000";
				dataAdapter.SelectCommand.CommandType = CommandType.Text;
				dataAdapter.Fill(trueFormatDataTable);
			}
			catch(Exception err)
			{
				_logger.Error(err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}
			return trueFormatDataTable;
		}
		/// <summary>
		/// The table's columns come entirely from pda_GetImageList; failures are logged and the
		/// table is returned empty.
		/// </summary>
		public DataTable GetGeneralImages() 
		{
			DataTable imageList = new DataTable();	
			try
			{
				_connection.Open();
				SqlDataAdapter dataAdapter = new SqlDataAdapter();
				dataAdapter.SelectCommand = new SqlCommand();
				dataAdapter.SelectCommand.Connection = _connection;
				dataAdapter.SelectCommand.CommandText = "pda_GetImageList";
				dataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
				dataAdapter.Fill(imageList);
			}
			catch(Exception err)
			{
				_logger.Error(err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}

			return imageList;
		}

		/// <summary>
		/// Reads a setting stored as bytes and decodes it as ASCII, with userSetting choosing the
		/// current Windows user name or SYSTEM. Returns an empty string when no row matches or on
		/// any error, including a value that is not a byte array.
		/// </summary>
		public string GetSetting(string settingName, bool userSetting)
		{
			SqlDataReader reader = null;
			SqlParameter param = null; 

			SqlCommand command = new SqlCommand();
			command.Connection = _connection;

			string data = string.Empty;

			try
			{
				_connection.Open();
				string username = (userSetting) ? System.Environment.UserName : SYSTEM_USERNAME;
				command.CommandText = "SELECT SettingValue FROM dbo.Setting WHERE SettingName = @SettingName AND Username = @Username";

				command.CommandType = CommandType.Text;
				param = new SqlParameter("Application", CARD_DESIGNER_APPLICATION);
				command.Parameters.Add(param);

				param = new SqlParameter("Username", username);
				command.Parameters.Add(param);

				command.CommandType = CommandType.Text;
				param = new SqlParameter("SettingName", settingName);
				command.Parameters.Add(param);

				reader = command.ExecuteReader();
				if (reader.HasRows == true)
				{
					// Only the first row is read if several match.
					reader.Read();

					Byte[] d = (Byte[])reader[0];
						
					data = new System.Text.ASCIIEncoding().GetString(d);
				}
				reader.Close();
				
			}
			catch (Exception err)
			{
				_logger.Error(err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}		
			return data;
		}

		/// <summary>
		/// The value is stored as ASCII bytes, keyed by setting name and by either the Windows user
		/// name or SYSTEM. Failures are logged and thrown again, so the caller knows nothing was saved.
		/// </summary>
		public void SaveSetting(string settingName, string value, bool userSetting)
		{		
			SqlParameter param = null; 

			SqlCommand command = new SqlCommand();
			command.Connection = _connection;
			 
			string name = string.Empty;

			try
			{
				_connection.Open();
				string username = (userSetting) ? System.Environment.UserName : SYSTEM_USERNAME;
				command.CommandText = "dcs_SaveSetting";

				command.CommandType = CommandType.StoredProcedure;
				param = new SqlParameter("SettingValue", new System.Text.ASCIIEncoding().GetBytes(value));
				command.Parameters.Add(param);
				param = new SqlParameter("SettingName", settingName);
				command.Parameters.Add(param);
				param = new SqlParameter("Username", username);
				command.Parameters.Add(param);

				// The procedure runs through a reader that is closed at once, since no rows are
				// used.
				command.ExecuteReader().Close();
				
			}
			catch (Exception err)
			{
				_logger.Error(err);
				throw;
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}		
		}

		/// <summary>
		/// The query text, table name and key column come from LiveCommands. The table is renamed
		/// and keyed on the user id column so rows can be found by id, and failures are logged with
		/// the table returned as filled so far.
		/// </summary>
		public DataTable GetLiveUserData(int userId)
		{
			SqlCommand command = null;
			DataTable data = new DataTable();
			try
			{
				_connection.Open();

				command = new SqlCommand();
				command.Connection = _connection;
				command.CommandType = CommandType.Text;
				command.CommandText = LiveCommands.GetUserSelect;

				SqlParameter userIdParameter = new SqlParameter("@UserId", userId);
				command.Parameters.Add(userIdParameter);
				SqlDataAdapter dataAdapter = new SqlDataAdapter();
				dataAdapter.SelectCommand = command;
				dataAdapter.Fill(data);
				data.TableName = LiveCommands.RefTableUser;
				DataColumn[] keys = new DataColumn[1];
				keys[0] = data.Columns[LiveCommands.refColUserId];
				data.PrimaryKey = keys;

			}
			catch (Exception err)
			{
				_logger.Error(err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}
			return data;			
		}

		/// <summary>
		/// Returns the department name and its manager's name, which starts with a space because
		/// the query prefixes one; for example, first name "First" and last name "Last" give "
		/// First Last". The table is named pax_Department and keyed on Name.
		/// </summary>
		public DataTable GetLiveDepartmentData(int departmentId)
		{
			SqlCommand command = null;
			DataTable data = new DataTable();
			try
			{
				_connection.Open();

				command = new SqlCommand();
				command.Connection = _connection;
				command.CommandType = CommandType.Text;
				command.CommandText = "SELECT pax_Department.Name, (SELECT TOP(1) ' ' + FirstName + ' ' + LastName from pax_User WHERE pax_User.UserId = pax_Department.ManagerId ) AS DepartmentManager FROM pax_Department WHERE DepartmentId = @departmentId";

				SqlParameter userIdParameter = new SqlParameter("departmentId", departmentId);
				command.Parameters.Add(userIdParameter);
				SqlDataAdapter dataAdapter = new SqlDataAdapter();
				dataAdapter.SelectCommand = command;
				dataAdapter.Fill(data);
				data.TableName = "pax_Department";
				DataColumn[] keys = new DataColumn[1];
				keys[0] = data.Columns["Name"];
				data.PrimaryKey = keys;

			}
			catch (Exception err)
			{
				_logger.Error(err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}
			return data;			
		}
        /// <summary>
        /// Has the same table name and key as GetLiveUserData but selects through the LiveCommands
        /// search query, which decides how the filter text matches.
        /// </summary>
        public DataTable GetLiveData(string filterText)
		{
			SqlCommand command = null;
			DataTable data = new DataTable();
			try
			{
				_connection.Open();

				command = new SqlCommand();
				command.Connection = _connection;
				command.CommandType = CommandType.Text;
				command.CommandText = LiveCommands.GetUserSelect_Search;

				SqlParameter filterTextParameter = new SqlParameter("@FilterText", filterText);
				command.Parameters.Add(filterTextParameter);

				SqlDataAdapter dataAdapter = new SqlDataAdapter();
				dataAdapter.SelectCommand = command;
				dataAdapter.Fill(data);

				data.TableName = LiveCommands.RefTableUser;
				DataColumn[] keys = new DataColumn[1];
                keys[0] = data.Columns[LiveCommands.refColUserId];
				data.PrimaryKey = keys;

			}
			catch (Exception err)
			{
				_logger.Error(err);
			}
			finally
			{
				if (_connection != null)
				{
					_connection.Close();
				}
			}
			return data;			
		}
    }
}
