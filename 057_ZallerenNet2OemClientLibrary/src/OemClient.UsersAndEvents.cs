/*
 * Sends user, event, camera, card-template, field-name and product-type requests through
 * _remotingLayer and turns the XML replies into typed data sets wrapped in collection objects.
 * Most failures are recorded in LastErrorMessage, and the caller sees false or null instead of an
 * exception. The catch blocks differ: some catch every exception, while others catch only
 * InvalidOperationException or NoNullAllowedException and let anything else propagate. The
 * AddUserRecord overloads funnel into the one taking both a picture and lockdownExempt. That
 * overload adds one access-level row to the user data set, sends it as XML, and on success stores
 * the new user's key and multi-site id.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using log4net;
using Zalleren.Net2.OemClientLibrary.EventViewEnums;
using Net2EventTypes = Zalleren.Net2.OemClientLibrary.EventViewEnums.Net2EventTypes;
using Net2EventSubTypes = Zalleren.Net2.OemClientLibrary.EventViewEnums.Net2EventSubTypes;
using Zalleren.Net2.Utils;
using Zalleren.Remoting.Channel;
using Zalleren.Remoting.RemotingLayerInterfaces;

namespace Zalleren.Net2.OemClientLibrary
{
	public partial class OemClient : IDisposable
	{
		/// <summary>
		/// The argument checks run before the try block, so their exceptions reach the caller. A
		/// null value is not checked separately and fails at the length test.
		/// </summary>
		public bool SetFieldname(FieldnameFlags fieldId, string value)
		{
			bool success = false;

			// Enum values are compared numerically, so any value whose number lies between UDF1
			// and ExtendedUserLofExt12 inclusive is accepted.
			if (fieldId < FieldnameFlags.UDF1 || fieldId > FieldnameFlags.ExtendedUserLofExt12)
			{
				throw new ArgumentOutOfRangeException("fieldId", "Field ID is not in range UDF1-ExtendedUserLofExt12");

			}

			// A 32-character name passes, and 33 characters throws.
			if (value.Length > 32)
			{
				throw new ArgumentOutOfRangeException("value", "Field name length cannot be longer than 32 characters");
			}

			try
			{
				success = _remotingLayer.SetFieldname((int)fieldId, value);

				// A false reply without an exception gets a message naming both the field and the
				// value.
				if (success == false)
				{
					LastErrorMessage = String.Format("Unable to set fieldname for FieldId: {0} and value:'{1}'.", fieldId, value);
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return success;
		}

		public ProductType GetProductType()
		{
			// Enterprise is returned whenever the remote call throws, so a caller can tell the
			// cases apart only through LastErrorMessage. That message is not cleared on success.
			ProductType productType = ProductType.Enterprise;

			try
			{
				// Casting an int to an enum does not validate it, so an unknown number comes back
				// as an unnamed ProductType value.
				productType = (ProductType)_remotingLayer.GetProductType();
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return productType;
		}

		public ICardTemplates ViewCardTemplates()
		{
			// Stays null if the remote call or DeriveSimpleList throws. A failed cast to
			// CardTemplates is caught the same way.
			CardTemplates cardTemplates = null;

			try
			{
				string templateXmlString = _remotingLayer.ViewCardTemplates();
				// CardTemplatesTable names the table used when building the typed list from the
				// template XML.
				cardTemplates = (CardTemplates)DeriveSimpleList(templateXmlString, CardTemplatesTable, typeof(CardTemplateSet), typeof(CardTemplates));
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			return cardTemplates;
		}

		/// <summary>
		/// Hidden from IntelliSense by EditorBrowsable.Never, but it can still be called from
		/// outside.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ICameras ViewCameras(int address)
		{
			Cameras cameras = null;

			try
			{
				string camerasXmlString = _remotingLayer.ViewCameras(address);

				// A null reply is handled apart from an exception: a fixed message is set and null
				// is returned at once.
				if (camerasXmlString != null)
				{
					CamerasSet camerasSet = new CamerasSet();
					PopulateTypedDataSet(camerasSet, camerasXmlString, CameraTable, 0);
					cameras = new Cameras(camerasSet);
				}
				else
				{
					LastErrorMessage = "OEM Users View For Device returned empty";
					return null;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return cameras;
		}

		/// <summary>
		/// Returns null both for a null reply and for any exception, so LastErrorMessage is the
		/// only way to tell them apart.
		/// </summary>
		public IUsers ViewUserRecords()
		{
			Users users = null;

			try
			{
				string userXMLString = _remotingLayer.ViewUserRecords();

				if (userXMLString != null)
				{
					UsersSet usersSet = new UsersSet();
					PopulateTypedDataSet(usersSet, userXMLString, UserTable, 0);
					users = new Users(usersSet);
				}
				else
				{
					LastErrorMessage = "OEM User View returned empty";
					return null;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return users;
		}

		public IUsers ViewUserRecords(string sqlWhereClause)
		{
			// Pictures are left out unless the two-argument overload is used.
			return ViewUserRecords(sqlWhereClause, false);
		}

		public IUsers ViewUserRecords(string sqlWhereClause, bool includeImages)
		{
			Users users = null;

			try
			{
				// A rejected clause returns null, and this method sets no message itself.
				if (!ValidateSqlInjection(sqlWhereClause))
				{
					return null;
				}

				// Validation runs on the caller's text before DisambiguateUsersSqlColumns rewrites
				// column names, and only the rewritten text is sent.
				string disambiguatedSqlWhereClause = DisambiguateUsersSqlColumns(sqlWhereClause);
				string userXMLString = _remotingLayer.ViewUserRecords(disambiguatedSqlWhereClause, includeImages);

				if (userXMLString != null)
				{
					UsersSet usersSet = new UsersSet();
					PopulateTypedDataSet(usersSet, userXMLString, UserTable, 0);
					users = new Users(usersSet);
				}
				else
				{
					LastErrorMessage = "OEM User View returned empty";
					return null;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return users;
		}

		public IEvents ViewEvents(int maxRowsReturned, string sortDirection)
		{
			Events events = null;

			try
			{
				// Lower-casing with the invariant culture keeps the comparison independent of the
				// current culture. The original, un-lowered string is still what gets sent. A null
				// sortDirection throws here and is caught below, which returns null.
				string sortDirectionLower = sortDirection.ToLower(CultureInfo.InvariantCulture);
				if ((sortDirectionLower != SortDirectionDescending) && (sortDirectionLower != SortDirectionAscending))
				{
					LastErrorMessage = "Invalid sort direction";
					return null;
				}
				// The int-to-ulong cast is unchecked by default. For example, -1 becomes
				// 18446744073709551615 rather than throwing.
				string eventXMLString = _remotingLayer.ViewEvents((ulong)maxRowsReturned, sortDirection);

				if (eventXMLString != null)
				{
					EventsSet eventsSet = new EventsSet();
					PopulateTypedDataSet(eventsSet, eventXMLString, EventTable, 0);
					events = new Events(eventsSet);
				}
				else
				{
					LastErrorMessage = "OEM Event View returned empty";
					return null;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			return events;
		}

		public IEvents ViewEvents(int maxRowsReturned, string whereClause, string orderBy)
		{
			Events events = null;

			try
			{
				if (!ValidateSqlInjection(whereClause))
				{
					return null;
				}

				// The same unchecked ulong conversion applies to maxRowsReturned.
				string eventXMLString = _remotingLayer.ViewEvents((ulong)maxRowsReturned, whereClause, orderBy);

				if (eventXMLString != null)
				{
					EventsSet eventsSet = new EventsSet();
					PopulateTypedDataSet(eventsSet, eventXMLString, EventTable, 0);
					events = new Events(eventsSet);
				}
				else
				{
					// Unlike the sort-direction overload, a null reply takes its message from the
					// remoting layer rather than from fixed text.
					LastErrorMessage = _remotingLayer.LastErrorMessage;
					return null;
				}
			}
			catch (InvalidOperationException ex)
			{
				// Only InvalidOperationException is caught. Any other exception from the remote
				// call or from parsing propagates to the caller.
				LastErrorMessage = ex.Message;
			}

			return events;
		}

		public IEvents ViewEvents(int maxRowsReturned, DateTime startDate, DateTime endDate, string startTime, string endTime, bool accessEvents, bool infoEvents,
			bool alarmEvents, bool systemEvents, bool warningEvents, string firstName, string surname, string evnt, string evntDetail, string deviceName, int minEventID)
		{
			Events events = null;

			try
			{
				// Every filter argument is forwarded as given, with no validation in this method.
				string eventXMLString = _remotingLayer.ViewEvents((ulong)maxRowsReturned, startDate, endDate, startTime, endTime,
					accessEvents, infoEvents, alarmEvents, systemEvents, warningEvents, firstName, surname, evnt, evntDetail, deviceName,
					minEventID);

				if (eventXMLString != null)
				{
					EventsSet eventsSet = new EventsSet();
					PopulateTypedDataSet(eventsSet, eventXMLString, EventTable, 0);
					events = new Events(eventsSet);
				}
				else
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
					return null;
				}
			}
			catch (InvalidOperationException ex)
			{
				// As in the overload above, only InvalidOperationException is turned into
				// LastErrorMessage.
				LastErrorMessage = ex.Message;
			}

			return events;
		}

		public bool AddEventRecord(Net2EventTypes eventType, Net2EventSubTypes eventSubType, int deviceAddress, short deviceSubAddr,
			string userId, int cardNo, string eventDetail, int linkedEventId, int ioBoardId, int inputId, int outputId)
		{
			bool success = false;

			// Declared outside the try so the finally block can dispose the data set even when
			// sending fails after it was built.
			EventsSet eventsSet = null;

			try
			{
				// Create a temporary dataset
				eventsSet = BuildEventDataSet(eventType, eventSubType,
					deviceAddress, deviceSubAddr, userId, cardNo, eventDetail, linkedEventId, ioBoardId, inputId, outputId);

				// DataSet.GetXml serialises the data without its schema.
				string eventsXmlString = eventsSet.GetXml();
				success = _remotingLayer.AddEventRecord(eventsXmlString);

				if (!success)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			finally
			{
				if (eventsSet != null)
				{
					eventsSet.Dispose();
				}
			}

			return success;
		}

		/// <summary>
		/// Used by the clock-in and clock-out methods. It sends the fields as separate arguments
		/// instead of an XML data set, and takes an explicit timestamp.
		/// </summary>
		private bool AddEventRecord(Net2EventTypes eventType, Net2EventSubTypes eventSubType, int userId, DateTime eventDateTime, string eventDetail)
		{
			bool success = false;
			try
			{
				success = _remotingLayer.AddEventRecord((int)eventType, (int)eventSubType, userId, eventDateTime, eventDetail);

				if (!success)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			return success;
		}

		public bool AddClockInRecord(int UserId)
		{
			// Uses DateTime.Now, which is local machine time.
			return AddClockInRecord(UserId, DateTime.Now);
		}

		public bool AddClockInRecord(int UserId, DateTime ClockInDateTime)
		{
			// Clock events are TandA events whose sub-type is In or Out, with a fixed detail text.
			return AddEventRecord(Net2EventTypes.TandA, Net2EventSubTypes.In, UserId, ClockInDateTime, "Clock in");
		}

		public bool AddClockOutRecord(int UserId)
		{
			return AddClockOutRecord(UserId, DateTime.Now);
		}

		public bool AddClockOutRecord(int UserId, DateTime ClockOutDateTime)
		{
			return AddEventRecord(Net2EventTypes.TandA, Net2EventSubTypes.Out, UserId, ClockOutDateTime, "Clock out");
		}

		[Obsolete("AddUserRecord is deprecated, please use AddNewUser method instead")]
		public bool AddUserRecord(int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname,
			string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, int cardNumber,
			int cardTypeId, bool active, string faxNo, DateTime expiryDate, string[] customFields)
		{
			bool success = false;
			try
			{
				// Delegates with no picture and lockdownExempt set to false.
				success = AddUserRecord(accessLevelId, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname,
				telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, cardNumber, cardTypeId,
					active, faxNo, expiryDate, customFields, null, false);
			}
			catch (NoNullAllowedException ex)
			{
				// Only NoNullAllowedException is caught here. The target overload catches the same
				// type, so other exceptions still propagate.
				LastErrorMessage = ex.Message;
			}
			return success;
		}

		[Obsolete("AddUserRecord is deprecated, please use AddNewUser method instead")]
		public bool AddUserRecord(int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname,
			string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, int cardNumber,
			int cardTypeId, bool active, string faxNo, DateTime expiryDate, string[] customFields,
			Image userPicture)
		{
			bool success = false;
			try
			{
				success = AddUserRecord(accessLevelId, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname,
					telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, cardNumber, cardTypeId,
					active, faxNo, expiryDate, customFields, userPicture, false);
			}
			catch (NoNullAllowedException ex)
			{
				LastErrorMessage = ex.Message;
			}

			return success;
		}

		[Obsolete("AddUserRecord is deprecated, please use AddNewUser method instead")]
		public bool AddUserRecord(int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname,
			string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, int cardNumber,
			int cardTypeId, bool active, string faxNo, DateTime expiryDate, string[] customFields, bool lockdownExempt)
		{
			bool success = false;
			try
			{
				success = AddUserRecord(accessLevelId, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname,
				telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, cardNumber, cardTypeId,
					active, faxNo, expiryDate, customFields, null, lockdownExempt);
			}
			catch (NoNullAllowedException ex)
			{
				LastErrorMessage = ex.Message;
			}
			return success;
		}

		[Obsolete("AddUserRecord is deprecated, please use AddNewUser method instead")]
		public bool AddUserRecord(int accessLevelId, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname,
				string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, int cardNumber,
				int cardTypeId, bool active, string faxNo, DateTime expiryDate, string[] customFields,
				Image userPicture, bool lockdownExempt)
		{
			bool success = false;

			MemoryStream imageStream = null;
			try
			{
				// Zero is rejected before anything is built. Other values, including negatives,
				// pass this check.
				if (cardTypeId == 0)
				{
					LastErrorMessage = "Card type must be specified to add a user";
					return false;
				}

				// Counts characters of the decimal text, including a minus sign. 1234567890 has 10
				// and passes, while -1234567890 has 11 and is rejected.
				if (cardNumber.ToString().Length > 10)
				{
					LastErrorMessage = "Card Number must be less than 11 digits.";
					return false;
				}

				string generatedUserPictureName = pictureFileName;

				// A file name is generated only when a picture is supplied and no name was given.
				// The .jpg extension matches the JPEG encoding used when the picture is sent.
				if (userPicture != null)
				{
					if (pictureFileName == null)
					{
						generatedUserPictureName = MakePictureName(firstName, surname) + ".jpg";
					}
				}

				UsersSet usersSet = BuildUserDataSet(departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname,
					telephoneNo, telephoneExtension, pinCode, generatedUserPictureName, activationDate, cardNumber, cardTypeId,
					active, faxNo, expiryDate, customFields, true, lockdownExempt);

				// The access level travels inside the same XML as a separate table. The lookup by
				// "AccessLevel" relies on that being the added table's name.
				usersSet.Tables.Add(new AccessLevelsSet.AccessLevelDataTable());

				DataRow theRow = usersSet.Tables["AccessLevel"].NewRow();

				theRow.SetField("AccessLevelId", accessLevelId);
				theRow.SetField("Name", "");

				usersSet.Tables["AccessLevel"].Rows.Add(theRow);

				string usersXmlString = usersSet.GetXml();

				NewOemEntityResult result;
				// Without a picture, only the XML is sent. Otherwise the picture is JPEG-encoded
				// in memory and its bytes go with the XML.
				if (userPicture == null)
				{
					result = _remotingLayer.AddUserRecord(usersXmlString);
				}
				else
				{
					imageStream = new MemoryStream();
					userPicture.Save(imageStream, System.Drawing.Imaging.ImageFormat.Jpeg);

					result = _remotingLayer.AddUserRecord(usersXmlString, imageStream.ToArray());
				}

				// On success the message is cleared and the new key and multi-site id are stored.
				// On failure those properties keep their earlier values.
				success = result.EntityCreationResult;

				if (success)
				{
					LastErrorMessage = string.Empty;
					// Set out the Last Created User ID
					LastCreatedUserId = result.NewOemEntityKey;
					LastCreatedUserGuid = result.NewOemMultiSiteId;
				}
				else
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (NoNullAllowedException ex)
			{
				// Other exception types propagate to the caller after the finally block disposes
				// the image stream.
				LastErrorMessage = ex.Message;
			}
			finally
			{
				if (imageStream != null)
				{
					imageStream.Dispose();
				}
			}

			return success;
		}

		[Obsolete("AddUserRecord is deprecated, please use AddNewUser method instead")]
		public bool AddUserRecord(IIndividualReaderAreas readerAreas, int departmentId, bool antiPassbackInd, bool alarmUserInd, string firstName, string middleName, string surname,
		   string telephoneNo, string telephoneExtension, string pinCode, string pictureFileName, DateTime activationDate, int cardNumber,
		   int cardTypeId, bool active, string faxNo, DateTime expiryDate, string[] customFields)
		{
			bool success = false;
			try
			{
				// Passes readerAreas instead of an access-level id and delegates with no picture.
				// Unlike the id-based overloads, this one catches every exception.
				success = AddUserRecord(readerAreas, departmentId, antiPassbackInd, alarmUserInd, firstName, middleName, surname,
				telephoneNo, telephoneExtension, pinCode, pictureFileName, activationDate, cardNumber, cardTypeId,
				   active, faxNo, expiryDate, customFields, null, false);
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return success;
		}

	}
}
