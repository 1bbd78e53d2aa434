using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Xml.Xsl;
using System.Drawing;
using System.Reflection;
using System.Collections;
using System.Windows.Forms;
using System.Text;
using log4net;
using Zalleren.ApplicationShared;

namespace Zalleren.Net2.CardDesigner
{
	public class LiveData
	{
		// Member Variables
		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private int _rowIndex;
		private DataTable _dataTable;
		private XslCompiledTransform _transform;
		private Hashtable _liveFormats;
		private bool _liveDataActive;

		private event MainEventHandler _liveDataChanged;

		private const string GET_SIBLING_FORMATS = "0";
		private const string GET_FORMATTED_DATA = "1";

		// Constructor(s)
		public LiveData()
		{
			_rowIndex = 0;
			_dataTable = null;
			_transform = null;
			_liveDataActive = false;
			_liveFormats = new Hashtable();
		}

		public void SubscribeToLiveData(MainEventHandler handler)
		{
			//If we don't already know about this handler then subscribe to event
			//Check if everything is null
			if (_liveDataChanged != null)
			{
				// A handler already in the invocation list is not added a second time, so each
				// subscriber gets one Repaint per change.
				bool alreadyExists = false;
				Delegate[] subscribers = _liveDataChanged.GetInvocationList();
				for (int i = 0; i < subscribers.Length; i++)
				{
					if (subscribers[i].Equals(handler))
						alreadyExists = true;
				}
				if (!alreadyExists)
					_liveDataChanged += handler;
			}
			else
				_liveDataChanged += handler;
		}

		public void UnsubscribeFromLiveData(MainEventHandler handler)
		{
			//Check if there are any interested parties
			if (_liveDataChanged != null)
			{
				//If we know about this handler then unsubscribe from event
				bool found = false;
				Delegate[] subscribers = _liveDataChanged.GetInvocationList();
				for (int i=0; i<subscribers.Length; i++)
				{
					if (subscribers[i].Equals(handler))
					{
						found = true;
					}
				}
				// Removal only happens when the handler is present, so unsubscribing an unknown
				// handler is a no-op.
				if (found)
					_liveDataChanged -= handler;
			}
		}
		
		/// <summary>
		/// Refreshes all the displayed data. This function is called whenever live data is turned on, and when the user enters a string in to
		/// the preview form's filtering dialog. The latter case is done so that only those users matching the filter are shown.
		/// </summary>
		/// <param name="filterText">A string representing what to filter by.</param>
		/// 
		public void RefreshData(string filterText)
		{
			DataAccess dataAccess = new DataAccess();

			// The pointer is reset before the new table is loaded so it never points past the end
			// of a smaller result.
			_rowIndex = 0;
			_dataTable = dataAccess.GetLiveData(filterText);
			RaiseEvent(new MainEventArgs(MainEventType.Repaint));
		}
		
		/// <summary>
		/// Refreshes all the displayed data, for a single cardholder preview. The userId parameter passed to this function determines the cardholder we should get data for when displaying card holder details.
		/// </summary>
		/// <param name="userId">The Id of the user we want to display data about.</param>
		public void RefreshSingleUserData(int userId)
		{
			DataAccess dataAccess = new DataAccess();

			_rowIndex = 0;
			_dataTable = dataAccess.GetLiveUserData(userId);
			RaiseEvent(new MainEventArgs(MainEventType.Repaint));
		}
		
		/// <summary>
		/// Refreshes all the displayed data, for a department preview. The departmentId parameter passed to this function determines the department we should get data for when displaying card holder details.
		/// </summary>
		/// <param name="departmentId">The Id of the department we want to display data about.</param>
		public void RefreshDepartmentData(int departmentId)
		{
			DataAccess dataAccess = new DataAccess();

			_rowIndex = 0;
			_dataTable = dataAccess.GetLiveDepartmentData(departmentId);
			RaiseEvent(new MainEventArgs(MainEventType.Repaint));
		}
		
		public void Initialise()
		{
			try
			{
				DataAccess dataAccess = new DataAccess();
				_rowIndex = 0;
				// The transform source is read from the CompileXSLT setting.
				string xslt = dataAccess.GetSetting("CompileXSLT", false);

				_transform = new XslCompiledTransform();
				XmlTextReader reader = new XmlTextReader(new StringReader(xslt));
				// XsltSettings(false, true) leaves the document() function off and turns embedded
				// script on.
				_transform.Load(reader, new XsltSettings(false, true), null);
			}
			catch (Exception e)
			{
				// Any failure, including one loading the transform, is reported as this one
				// message with the cause inside.
				throw new Exception("Error getting setting.", e);
			}
		}
		
		/// <summary>
		/// Returns the live text for the requested text field in the requested format.		/// </summary>
		/// <param name="fieldNames">One or more field names.</param>
		/// <param name="formatId">The requested format.</param>
		/// <returns></returns>
		public string GetLiveText(string fieldNames, string formatId)
		{
			string result = string.Empty;

			// A format with no field names, or no field names at all, yields an empty string.
			if ((!formatId.Equals(string.Empty)) && (!fieldNames.Equals(string.Empty)))
				result = GetFormattedText(fieldNames, formatId);
			else if ((formatId.Equals(string.Empty)) && (!fieldNames.Equals(string.Empty)))
				result = GetFieldText(fieldNames);

			return result;
		}

		/// <summary>
		/// Move the data row pointer to the user id suplied.
		/// </summary>
		/// <param name="id">The user id to move to.</param>
		/// <returns>True if successful. False if failed.</returns>
		public bool GotoUserId(int id)
		{
			bool status = false;
			// Rows.Find needs the table to have a primary key; a missing id leaves the row pointer
			// unchanged and returns false.
			DataRow row = _dataTable.Rows.Find(id);

			if (row != null)
			{
				_rowIndex = _dataTable.Rows.IndexOf(row);
				RaiseEvent(new MainEventArgs(MainEventType.Repaint));
				status = true;
			}

			return status;
		}

		/// <summary>
		/// Move data row pointer to the one with the longest formatted field.
		/// </summary>
		/// <param name="fieldNames">One or more field names.</param>
		/// <param name="formatId">The requested format.</param>
		/// <param name="font">The font that the field will be rendered in.</param>
		public void GotoLongestField(string fieldNames, string formatId, Font font)
		{
			string liveText;
			float maxLength = 0;
			int cachedRowIndex = 0;
			SizeF pointSize;
			// A 1x1 bitmap only supplies a Graphics to measure with; nothing is drawn on it.
			Bitmap ImageBmp = new Bitmap(1, 1);
			Graphics graphics = Graphics.FromImage(ImageBmp);

			// Go to longest field in all rows
			for (_rowIndex = 0; _rowIndex < _dataTable.Rows.Count; _rowIndex++)
			{
				liveText = GetLiveText(fieldNames, formatId);
				pointSize = graphics.MeasureString(liveText, font);

				// Strictly greater, so on ties the first widest row wins. Example: widths 40, 55,
				// 55 select row 1.
				if (pointSize.Width > maxLength)
				{
					maxLength = pointSize.Width;
					cachedRowIndex = _rowIndex;
				}
			}

			// Reset selected field
			_rowIndex = cachedRowIndex;
			RaiseEvent(new MainEventArgs(MainEventType.Repaint));
		}

		/// <summary>
		/// Returns the text for the specified columns in the table in the specified format.
		/// </summary>
		/// <param name="fieldNames">The fields to return.</param>
		/// <param name="formatId">Which translation to display in.</param>
		/// <returns></returns>
		public string GetFormattedText(string fieldNames, string formatId)
		{
			string[] names = { "" };
			string result = "";

			try
			{
				// A non-numeric formatId throws here and ends in the catch below, so the method
				// returns an empty string.
				int format = int.Parse(formatId);
				StringBuilder xml = new StringBuilder();

				// Build resulting xml
				xml.Append(Constant.Card.OPEN_ELEMENT);

				xml.Append(Constant.Card.OPEN_API_FORMATS);
				xml.Append(Constant.Card.CLOSE_ELEMENT);

				// GET_FORMATTED_DATA selects which output the stored transform produces;
				// GetSiblingFormats sends GET_SIBLING_FORMATS through the same transform.
				xml.Append(Constant.Card.OPEN_FORMAT + GET_FORMATTED_DATA + Constant.Card.CLOSE_ELEMENT);

				xml.Append(Constant.Card.OPEN_FORMAT);
				xml.Append(format);
				xml.Append(Constant.Card.CLOSE_ELEMENT);

				xml.Append(Constant.Card.OPEN_FIELDS);
				names = fieldNames.Split(',');
				foreach (string name in names)
				{
					// Each field is read from the current row after trimming, so "First, Last"
					// reads columns "First" and "Last". Every value is followed by
					// FIELD_SEPARATOR, including the last one.
					string text = _dataTable.Rows[_rowIndex][name.Trim()].ToString();
					xml.Append(System.Security.SecurityElement.Escape(text));
					xml.Append(Constant.Card.FIELD_SEPARATOR);
				}
				xml.Append(Constant.Card.CLOSE_ELEMENT);
				xml.Append(Constant.Card.CLOSE_ELEMENT);

				result = ExecuteTransform(xml.ToString());
			}
			catch (Exception transformException)
			{
				// No need to display an exception dialog to the user for this. This function is called
				// every time the main form repaints, and we'd get lots of exception boxes up
				// if somethnig isn't quite right with the setup.
				_logger.Error(string.Concat(names), transformException);
			}

			return result;
		}

		/// <summary>
		/// Returns the image from the table's current row that is contained in the column specified.
		/// </summary>
		/// <param name="fieldName">The column name we want the image from.</param>
		/// <returns>The image.</returns>
		public object GetFieldImage(string fieldName)
		{
			object image = null;

			try
			{
				if (_dataTable.Rows.Count > 0)
				{
					// A DBNull cell comes back as null. Any failure is swallowed and also returns
					// null, since this is read during repaint.
					image = _dataTable.Rows[_rowIndex][fieldName];

					//If the image is null then return null
					if (image.GetType().Equals(typeof(System.DBNull)))
						image = null;
				}
			}
			catch{}

			return image;
		}

		/// <summary>
		/// Returns the text for the specified column in the table.
		/// </summary>
		/// <param name="fieldName"></param>
		/// <returns></returns>
		public string GetFieldText(string fieldName)
		{
			if (fieldName == null)
				return "No data.";

			// Checked before the row count, so an unknown column reports "No column: " even on an
			// empty table.
			if (!_dataTable.Columns.Contains(fieldName))
				return "No column: ";

			if (_dataTable.Rows.Count == 0)
				return "No data.";

			return _dataTable.Rows[_rowIndex][fieldName].ToString();
		}

		/// <summary>
		/// Gets/Sets the live data.
		/// </summary>
		public bool LiveDataActive
		{
			get 
			{ 
				return _liveDataActive; 
			}
			set
			{
				_liveDataActive = value;
				RaiseEvent(new MainEventArgs(MainEventType.Repaint));
			}
		}

		/// <summary>
		/// Checks whether there are any rows after the current one.
		/// </summary>	
		/// <returns>True if there is a row after the current one. False if there isn't.</returns>
		public bool HasNextRow()
		{
			// With an empty table this compares against -1 and is false.
			return _rowIndex < _dataTable.Rows.Count - 1;
		}

		/// <summary>
		/// Checks whether there are any rows before the current one.
		/// </summary>
		/// <returns>True if there is a row before the current one. False if there isn't.</returns>
		public bool HasPreviousRow()
		{
			return _rowIndex != 0;
		}
		
		/// <summary>
		/// Move the data row pointer to the next user  .
		/// </summary>
		public void GotoNextRow()
		{
			if (_rowIndex < _dataTable.Rows.Count - 1)
			{
				_rowIndex++;
				RaiseEvent(new MainEventArgs(MainEventType.Repaint));
			}
		}
		
		/// <summary>
		/// Move the data row pointer to the previous user.
		/// </summary>
		public void GotoPreviousRow()
		{
			if (_rowIndex > 0)
			{
				_rowIndex--;
				RaiseEvent(new MainEventArgs(MainEventType.Repaint));
			}
		}
		
		/// <summary>
		/// Move the data row pointer to the first user.
		/// </summary>
		public void GotoFirstRow()
		{
			_rowIndex = 0;
			RaiseEvent(new MainEventArgs(MainEventType.Repaint));
		}
		
		/// <summary>
		/// Move the data row pointer to the last user.
		/// </summary>
		public void GotoLastRow()
		{
			// On an empty table this sets the pointer to -1.
			_rowIndex = _dataTable.Rows.Count - 1;
			RaiseEvent(new MainEventArgs(MainEventType.Repaint));
		}
		
		/// <summary>
		/// Given a translation ID, return the English name of the translation.
		/// </summary>
		/// <param name="id">The specific translation ID.</param>
		public string FormatIDToName(string id)
		{
			// Throws on a non-numeric id.
			return Language.GetText(Int32.Parse(id));
		}
		
		/// <summary>
		/// Given an English name returns the corresponding translation Id.
		/// </summary>
		/// <param name="name">The translation name which is the name in English.</param>
		public string FormatNameToId(string name)
		{
			if (_liveFormats.Contains(name))
			{
				return _liveFormats[name].ToString();
			}
			
			// Names not seen yet by GetSiblingFormats map to "0".
			return "0";
		}
		
		/// <summary>
		/// Returns the English names of all the translations current in the application.
		/// </summary>
		/// <param name="format"></param>
		/// <returns></returns>
		public string[] GetSiblingFormats(string format)
		{
			ArrayList translationList = new ArrayList();
			string[] translationNames = { "" };

			try
			{
				StringBuilder xml = new StringBuilder();

				// Build resulting xml
				xml.Append(Constant.Card.OPEN_ELEMENT);

				xml.Append(Constant.Card.OPEN_SIBLIBG_FORMAT + GET_SIBLING_FORMATS + Constant.Card.CLOSE_ELEMENT);

				xml.Append(Constant.Card.OPEN_SIBLING_FORMATS);
				xml.Append(Constant.Card.CLOSE_ELEMENT);

				xml.Append(Constant.Card.OPEN_DATA_FORMAT);
				xml.Append(format);
				xml.Append(Constant.Card.CLOSE_ELEMENT);

				xml.Append(Constant.Card.CLOSE_ELEMENT);
				string translations = ExecuteTransform(xml.ToString());
				// The transform output is read as a comma-separated list of ids; entries that are
				// not integers are skipped.
				translationNames = translations.Split(',');
				for (int i = 0; i < translationNames.Length; i++)
				{
					int id = 0;
					if(int.TryParse(translationNames[i], out id))
					{
						string translationText = Language.GetText(id);
						// _liveFormats keeps the first id seen for each name, so FormatNameToId
						// keeps working after later calls return the same name.
						if (!_liveFormats.Contains(translationText))
							_liveFormats.Add(translationText, id);
						translationList.Add(translationText);
					}
				}
				// Only after a full successful parse are the names replaced by the collected list;
				// on failure the caller gets the initial single empty-string array.
				translationNames = new string[translationList.Count];
				translationList.CopyTo(translationNames);
			}
			catch (Exception transformException)
			{
				// No need to display an exception dialog to the user for this. This function is called
				// every time the main form repaints, and we'd get lots of exception boxes up
				// if somethnig isn't quite right with the setup.
				_logger.Error(format, transformException);
			}

			return translationNames;
		}

		/// <summary>
		/// Checks if someone has subscribed to our event, and if so calls the handler method for that event.
		/// </summary>
		/// <param name="args"></param>
		private void RaiseEvent(MainEventArgs args)
		{
			if (_liveDataChanged != null)
				_liveDataChanged(this, new MainEventArgs(MainEventType.Repaint));
		}

		/// <summary>
		/// Runs the loaded transform over the supplied xml.
		/// </summary>
		/// <returns></returns>
		private string ExecuteTransform(string xml)
		{
			StringBuilder resultXml = new StringBuilder();
			XmlTextWriter writer = new XmlTextWriter(new StringWriter(resultXml));
			XmlTextReader reader = new XmlTextReader(new StringReader(xml));

			try
			{
				_transform.Transform(reader, writer);
			}
			catch (Exception e)
			{
				// Any exception is rewrapped with the full input XML appended to the message, so a
				// failing transform shows exactly what was fed to it.
				throw new Exception("Error transforming siblings.\r\n" + xml, e);
			}

			return resultXml.ToString();
		}
	}
}
