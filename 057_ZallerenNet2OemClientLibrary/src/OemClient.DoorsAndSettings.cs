using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Globalization;
using System.Text;
using System.ComponentModel;
using System.Linq;

using log4net;
using Zalleren.Remoting.RemotingLayerInterfaces;
using Zalleren.Utils;

namespace Zalleren.Net2.OemClientLibrary
{	
	/// <summary>
	/// A comprehensive .NET client to access all system served by Net2.
	/// </summary>
	public partial class OemClient : IDisposable
	{
        #region Change Client Settings

        /// <summary>
        /// Updates the specified access level to represent the supplied information.
        /// </summary>
        /// <param name="accessLevelId">The id of the Access Level to update.</param>
        /// <param name="accessLevelName">The new name for the Access Level.</param>
        /// <param name="accessLevelDetail">The new details for the Access Level.</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool UpdateAccessLevel(int accessLevelId, string accessLevelName, AccessLevelDetailSet accessLevelDetail)
        {
            // Every method in this region follows one pattern: false or null on failure, with the
            // reason left in LastErrorMessage, and no exception reaches the caller.
            bool bResult = false;
            try
            {
                StringBuilder Detail = new StringBuilder();
                // A null detail set sends an empty detail string, so the level is updated with no
                // timezone and area pairs.
                if (accessLevelDetail != null)
                {
                    foreach (AccessLevelDetailSet.AccessLevelDetailRow AccessRow in accessLevelDetail.AccessLevelDetail)
                    {
                        // Invariant culture keeps the numbers free of culture-specific formatting
                        // so the server can parse them.
                        Detail.AppendFormat(CultureInfo.InvariantCulture,
							"<AccessLevel><TimezoneID>{0}</TimezoneID><AreaID>{1}</AreaID></AccessLevel>", 
                            AccessRow.TimezoneID,
                            AccessRow.AreaID);
                    }
                }

                // A negative id becomes a large unsigned value through this cast rather than
                // failing here.
                bResult = _remotingLayer.UpdateAccessLevel((uint)accessLevelId,
                                                 (accessLevelName == null) ? string.Empty : accessLevelName,
                                                 Detail.ToString(),
                                                 CurrentUserID);
                // On a false result the server's own message is copied so the caller sees why.
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                // An exception from building the XML or from the remote call is reported the same
                // way as a false result.
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Removed the specified Access Level
        /// </summary>
        /// <param name="accessLevelId">The id of the Access level to remove</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool DeleteAccessLevel(int accessLevelId)
        {
            bool bResult = false;
            try
            {
                bResult = _remotingLayer.DeleteAccessLevel((uint)accessLevelId, CurrentUserID);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Fetches all Departments
        /// </summary>
        /// <returns>An IDepartments object representing all Departments</returns>
        public IDepartments ViewDepartments()
        {
            Departments departments = null;
            try
            {
                string departmentsXml = _remotingLayer.ViewDepartments();
                // Any failure while parsing leaves the result null, so callers must check for null
                // as well as LastErrorMessage.
                departments = (Departments)DeriveSimpleList(departmentsXml, "DepartmentID", typeof(DepartmentsSet), typeof(Departments));
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return departments;
        }

        /// <summary>
        /// Adds the specified Department
        /// </summary>
        /// <param name="deptName">Name of the new Department</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool AddDepartment(string deptName)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.AddDepartment(deptName);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Updates the specified Department.
        /// </summary>
        /// <param name="deptId">The id of the Department to update</param>
        /// <param name="deptName">The new name for the Department</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool UpdateDepartment(int deptId, string deptName)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.UpdateDepartment(deptId, deptName);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Deletes the specified Department
        /// </summary>
        /// <param name="deptId">The id of the Department to remove</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool DeleteDepartment(int deptId)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.DeleteDepartment(deptId);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Fetches all known Card Types
        /// </summary>
        /// <returns>An ICardTypes object representing all Card Types</returns>
        public ICardTypes ViewCardTypes()
        {
            CardTypes cardTypes = null;
            try
            {
                string cardTypesXml = _remotingLayer.ViewCardTypes();
                cardTypes = (CardTypes)DeriveSimpleList(cardTypesXml, "CardTypeID", typeof(CardTypesSet), typeof(CardTypes));
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return cardTypes;
        }

        /// <summary>
        /// Fetches all active cards for a User
        /// </summary>
        /// <param name="userId">The id of the User</param>
        /// <returns>A list of Card numbers</returns>
        public List<int> ViewCards(int userId)
        {
            List<int> cardNumbers = null;

            try
            {
                string cardNumbersXml = _remotingLayer.ViewCards((uint)userId);
                using (DataSet cardNumberSet = new DataSet() { Locale = CultureInfo.InvariantCulture })
                {
                    using (StringReader numberReader = new StringReader(cardNumbersXml))
                    {
                        cardNumberSet.ReadXml(numberReader);
                        // The list is created only once the XML has been read; a read failure
                        // leaves it null, while XML with no tables gives an empty list.
                        cardNumbers = new List<int>();

                        if (cardNumberSet.Tables.Count > 0)
                        {
                            // Each CardNumber is read as a string and parsed; one value that is
                            // not a whole number fails the whole call and returns null.
                            cardNumbers.AddRange(cardNumberSet.Tables[0].Rows.Cast<DataRow>().Select(cardRow => (string)cardRow["CardNumber"]).Select(nextCardNumber => int.Parse(nextCardNumber)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return cardNumbers;
        }


        /// <summary>
        /// Fetches the Cards of the specified User
        /// </summary>
        /// <param name="userId">The id of the User</param>
        /// <returns>An ICards object representing the requested Cards</returns>
        public ICards ViewCardsSet(int userId)
        {
            ICards cards = null;

            try
            {
                // The user id is formatted into the query with the current culture, unlike the
                // invariant formatting used above.
                string cardsXml = _remotingLayer.ViewCards(string.Format("<Card><UserID>{0}</UserID></Card>", userId), string.Empty);

                // A null reply is reported with its own message rather than as an empty card list.
                if (cardsXml == null)
                {
					LastErrorMessage = "No card returned.";
                    return null;
                }

                CardsSet cardsData = new CardsSet();
                // The reply is loaded into the typed set by its Card elements before being
                // wrapped.
                PopulateTypedDataSet(cardsData, cardsXml, "Card", 0);

                cards = new Cards(cardsData);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return cards;
        }

        /// <summary>
        /// Updates a Card
        /// </summary>
        /// <param name="cardToModify">The Card to update</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool UpdateCard(CardsSet.CardRow cardToModify)
        {
            bool bResult = false;

            try
            {
                // A card whose CardType is set to 0 is refused before any remote call; a null
                // CardType is allowed through.
                if (!cardToModify.IsCardTypeNull() && cardToModify.CardType == 0)
                {
                    LastErrorMessage = "Cards of this type cannot be updated.";
                    return false;
                }

                CardsSet newCardSet = new CardsSet();

                CardsSet.CardDataTable newCardTable = newCardSet.Card;
                // The row is copied by value into a fresh set, so the caller's row and its own
                // table are left untouched and only this one card is serialised.
                newCardTable.Rows.Add(cardToModify.ItemArray);	// Add a copy of the row into the stored dataset
                // GetXml writes the whole new set, which holds exactly one Card row, so the server
                // receives a single card.
                string cardXml = newCardSet.GetXml();

                bResult = _remotingLayer.UpdateCard(cardXml);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Used to temporarily control the doors of the system.
        /// Multiple calls to SetDoorOpenTime is an easier way of achieving the same effect.
        /// </summary>
        /// <param name="address">The serial number of the ACU being changed</param>
        /// <param name="relay">The relay number being changed</param>
        /// <param name="function">The Function value being set</param>
        /// <param name="dooropenTime">The DoorOpenTime value being set</param>
        /// <param name="ledFlash">The LedFlash value being set</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool ControlDoorEx(int address, byte relay, byte function, uint dooropenTime, byte ledFlash)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.ControlDoorEx(address, relay, function, dooropenTime, ledFlash);
                if (!bResult)
                {
                    // The server's message is not used here; the text names the function value and
                    // the address instead.
                    LastErrorMessage = string.Format(CultureInfo.CurrentCulture, "Door Control Failed {0}, {1}", function, address);
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Opens all doors in a specified Door Group.
        /// </summary>
        /// <param name="acuAddress">The ACU Address of any door in the Door Group</param>
        /// <param name="operatorId">The id of the user triggering for all doors to be opened</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool OpenDoor(int acuAddress, Guid operatorId)
        {
            bool bResult = false;

            try
            {
                // This overload and the next two leave LastErrorMessage unchanged on a false
                // result, so a message there may belong to an earlier call.
                bResult = _remotingLayer.OpenDoor((uint)acuAddress, operatorId);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Opens a door
        /// </summary>
        /// <param name="acuAddress">The SubSerialNumber of the ACU</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool OpenDoor(int acuAddress)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.OpenDoor((uint)acuAddress);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Opens a group of doors
        /// </summary>
        /// <param name="suppliedAddresses">An array of SubSerialNumbers to open</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool OpenDoor(int[] suppliedAddresses)
        {
            bool bResult = false;

            try
            {
                // A null array throws inside the try, so it ends as false with the exception
                // message.
                uint[] addresses = new uint[suppliedAddresses.Length];
                for (int i = 0; i < addresses.Length; i++)
                {
                    // Each address is cast on its own; negative values wrap to large unsigned
                    // numbers.
                    addresses[i] = (uint)suppliedAddresses[i];
                }

                bResult = _remotingLayer.OpenDoor(addresses);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Opens the door with the specified name
        /// </summary>
        /// <param name="doorName">The name of the door</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool OpenDoor(string doorName)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.OpenDoor(doorName);
                if (!bResult)
                {
                    // The text names the door and does not carry the server's message.
                    LastErrorMessage = string.Format(CultureInfo.CurrentCulture, "Failed to open door {0}", doorName);
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Temporarily opens a door for the specified amount of time.
        /// </summary>
        /// <param name="acuAddress">The SubSerialNumber of the ACU</param>
        /// <param name="doorOpenTime">The amount of time the door should be opened for (in seconds)</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool OpenDoor(int acuAddress, int doorOpenTime)
        {
            bool bResult = false;

            try
            {
                // Both values are cast to unsigned, so a negative open time wraps to a large
                // number of seconds.
                bResult = _remotingLayer.OpenDoor((uint)acuAddress, (uint)doorOpenTime);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }
		
        /// <summary>
        /// Initiates a lockdown
        /// </summary>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool InitiateLockdown()
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.InitiateLockdown();
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Ends a lockdown
        /// </summary>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool EndLockdown()
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.EndLockdown();
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Detects any unrecognised hardware attached to the Control PC
        /// </summary>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>

        public bool Detect()
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.Detect();
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Adds an ACU
        /// </summary>
        /// <param name="serialNumber">
        /// Serial Number of the ACU
        /// </param>
        /// <param name="deviceType">
        /// Device Type of the ACU
        /// </param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool AddACU(int serialNumber, int deviceType)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.AddACU(serialNumber, deviceType);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Adds an ACU
        /// </summary>
        /// <param name="serialNumber">
        /// Serial Number of the ACU
        /// </param>
        /// <param name="deviceType">
        /// Device Type of the ACU
        /// </param>
        /// <param name="doorGroupId">
        /// The Door Group ID (DoorGroupID) of the ACU
        /// </param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool AddACU(int serialNumber, int deviceType, int doorGroupId)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.AddACU(serialNumber, deviceType, doorGroupId);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Deletes an ACU
        /// </summary>
        /// <param name="serialNumber">
        /// Serial Number of the ACU
        /// </param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool DeleteACU(int serialNumber)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.DeleteACU(serialNumber);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Checks if any ACU synchronisation processes are currrently active
        /// </summary>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool AreDoorsBeingSynchronised()
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.AreDoorsBeingSynchronised();
                // A false result here means no synchronisation is active as well as a failed call,
                // so LastErrorMessage is also set when nothing is wrong.
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Permanently changes the Door Open Time for the specified ACU
        /// </summary>
        /// <param name="acuAddress">The SubSerialNumber of the ACU</param>
        /// <param name="doorOpenTime">The new Door Open time (in seconds)</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool SetDoorOpenTime(int acuAddress, int doorOpenTime)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.SetDoorOpenTime(acuAddress, doorOpenTime);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }
            return bResult;
        }

        /// <summary>
        /// Closes the door with the specified ACU
        /// </summary>
        /// <param name="acuAddress">The SubSerialNumber of the ACU</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool CloseDoor(int acuAddress)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.CloseDoor((uint)acuAddress);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Holds a door with the ACU open, the door will remain open
        /// until it is told to do otherwise.
        /// </summary>
        /// <param name="acuAddress">The SubSerialNumber of the ACU</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool HoldDoorOpen(int acuAddress)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.HoldDoorOpen((uint)acuAddress);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Requests access for a vehicle at the specified reader.
        /// </summary>
        /// <param name="readerIdentity">The identity of the reader</param>
        /// <param name="anprToken">The vehicle whose registration is presented</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool RequestAccess(string readerIdentity, IVehicleIndex anprToken)
        {
            bool bResult = false;

            try
            {
                // A null token throws and ends as false; the third argument is always the fixed
                // text "n/a".
                bResult = _remotingLayer.RequestAccess(readerIdentity, anprToken.VehicleRegistration, "n/a");
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Silences the alarms of the supplied doors
        /// </summary>
        /// <param name="serialNos">An array of SubSerialNumbers of the ACUS</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool SilenceAlarm(int[] serialNos)
        {
            bool bResult = false;

            try
            {
                // A null array throws inside the try and ends as false with the exception message.
                uint[] addresses = new uint[serialNos.Length];
                for (int i = 0; i < serialNos.Length; ++i)
                {
                    addresses[i] = (uint)serialNos[i];
                }

                bResult = _remotingLayer.SilenceAlarm(addresses);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }
	
        /// <summary>
        /// Gauge if a User is permitted passage through a Door at a given time and on a particular day.
        /// </summary>
        /// <param name="userID">
        /// The User ID of the User
        /// </param>
        /// <param name="acuSerialNumber">
        /// The Serial Number of the ACU
        /// </param>
        /// <param name="acuSubAddress">
        /// The Sub-Address of the ACU 
        /// </param>
        /// <param name="dateTime">
        /// The DataTime of the event
        /// </param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool IsUserPermittedThroughDoor(int userID, int acuSerialNumber, int acuSubAddress, DateTime dateTime)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.IsUserPermittedThroughDoor((uint)userID, (uint)acuSerialNumber, (uint)acuSubAddress, dateTime);
                // A refused passage and a failed call both give false; LastErrorMessage tells them
                // apart only as far as the server fills it.
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }
        
        /// <summary>
        /// Gauge if a User is permitted passage through a Door at a given time and on a particular day.
        /// </summary>
        /// <param name="userGUID">
        /// The GUID of the User
        /// </param>
        /// <param name="acuSerialNumber">
        /// The Serial Number of the ACU
        /// </param>
        /// <param name="acuSubAddress">
        /// The Sub-Address of the ACU 
        /// </param>
        /// <param name="dateTime">
        /// The DataTime of the event
        /// </param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool IsUserPermittedThroughDoor(Guid userGUID, int acuSerialNumber, int acuSubAddress, DateTime dateTime)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.IsUserPermittedThroughDoor(userGUID, (uint)acuSerialNumber, (uint)acuSubAddress, dateTime);
                if (!bResult)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }
        
        #endregion

        /// <summary>
        /// Gets the event descriptions.
        /// </summary>
        /// <param name="fromEventID">From event ID.</param>
        /// <param name="toEventID">To event ID.</param>
        /// <returns>The event descriptions if successful, <B>null</B> otherwise</returns>
        public DataSet GetEventDescriptions(int fromEventID, int toEventID)
        {
            DataSet ds = null;
            try
            {
                // Unlike the rest of this file, a failure here is also written to the log.
                ds = _remotingLayer.GetEventDescriptions((uint)fromEventID, (uint)toEventID);
            }
            catch(Exception ex)
            {
                _logger.Error("Fetching event descriptions", ex);
                LastErrorMessage = ex.Message;
            }
            return ds;
        }

        /// <summary>
        /// Fetches all the camera authentications in the system.
        /// </summary>
        /// <returns>An ICameraAuthentications object representing all Camera Authentications</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ICameraAuthentications ViewCameraAuthentications()
        {
            CameraAuthentications cameraAuthentications = null;

            try
            {
                string cameraAuthenticationsXml = _remotingLayer.ViewCameraAuthentications();

                // A null reply is reported with its own message rather than as an empty list.
                if (cameraAuthenticationsXml == null)
                {
					LastErrorMessage = "No camera authentications returned.";
                    return null;
                }

                CameraAuthenticationsSet cameraData = new CameraAuthenticationsSet();
                PopulateTypedDataSet(cameraData, cameraAuthenticationsXml, "CameraAuthentication", 0);

                cameraAuthentications = new CameraAuthentications(cameraData);
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return cameraAuthentications;
        }

        #region Oem Specific Methods
		#region -- Public Oem Specific Methods
                
		/// <summary>
		/// Provides a list of the stord setting available for this OEM
		/// </summary>
		/// <returns>A list of setting names</returns>
		public string[] ViewOemSettings()
		{
			// Starts as an empty array so a failed call returns no names rather than null.
			string[] oemSettings = new string[0];
			try
			{
				oemSettings = _remotingLayer.ViewOemSettings();
			}
			catch(Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			return oemSettings;
		}

		/// <summary>
		/// Stores a new OEM setting
		/// </summary>
		/// <param name="name">The name of the OEM setting</param>
		/// <param name="data">The OEM data to store</param>
		/// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool UpdateOemSetting(string name, byte[] data)
		{
			bool oemSettingWasAdded = false;
			try
			{
				int resultCode = _remotingLayer.UpdateOemSetting(name, data);
				switch(resultCode)
				{
					// A result code of 1 means the name was stored but the data was dropped, so
					// this counts as failure even though the setting now exists.
					case 1:
						LastErrorMessage = string.Format(CultureInfo.CurrentCulture, "The OEM setting \"{0}\" has been added to the database; the data has been discarded because it is shorter than the current size of 4.", name);
						break;
                    // A result code of 2 means the setting limit is reached and nothing was
                    // stored.
                    case 2:
                        LastErrorMessage = "The limit on the number of OEM settings has been reached, no more OEM settings may be added.";
                        break;
					// Every other code, not only 0, is taken as success; a new code from the
					// server would be reported as added.
					default:
						oemSettingWasAdded = true;
						break;
				}
			}
			catch(Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			return oemSettingWasAdded;
		}

		/// <summary>
		/// Returns the OEM setting with the specified name from the current system
		/// </summary>
		/// <param name="name">The name of the setting</param>
		/// <returns>An byte array of OEM data</returns>
		public byte[] GetOemSetting(string name)
		{
			byte[] oemSetting = null;
			try
			{
				oemSetting = _remotingLayer.GetOemSetting(name);
				// A null from the server is read as a missing setting.
				if (oemSetting == null)
				{
					LastErrorMessage = string.Format(CultureInfo.CurrentCulture, "The OEM setting \"{0}\" does not exist.", name);
				}
			}
			catch(Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			return oemSetting;
		}

		/// <summary>
		/// Removes an OEM Setting from the system
		/// </summary>
		/// <param name="name">The name of the setting</param>
		/// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
		public bool DeleteOemSetting(string name)
		{
			bool bResult = false;

			try
			{
				bResult = _remotingLayer.DeleteOemSetting(name);
				if(!bResult)
				{
					// Any false result is reported as a missing setting, whatever the server's
					// reason.
					LastErrorMessage = string.Format(CultureInfo.CurrentCulture, "The OEM setting \"{0}\" does not exist.", name);
				}
			}
			catch(Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return bResult;
		}

        /// <summary>
        /// Gets an application setting.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="userName">Name of the user.</param>
        /// <returns>The setting value if found, <B>null</B> otherwise</returns>
        public byte[] GetApplicationSetting(string applicationName, string settingName, string userName)
        {
            byte[] settingValue = null;
            try
            {
                settingValue = _remotingLayer.GetApplicationSetting(applicationName, settingName, userName);

                // A null value is read as no setting for this application, name and user.
                if (settingValue == null)
                {
                    LastErrorMessage = string.Format(CultureInfo.CurrentCulture, "The Application \"{0}\" does not have a setting \"{1}\" for user \"{2}\".", applicationName, settingName, userName);
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }
            return settingValue;
        }

        /// <summary>
        /// Adds an application setting.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="valueBlob">The value BLOB.</param>
        /// <returns><B>true</B> if successful, <B>false</B> otherwise</returns>
        public bool SetApplicationSetting(string applicationName, string settingName, string userName, byte[] valueBlob)
        {
            bool bResult = false;

            try
            {
                bResult = _remotingLayer.SetApplicationSetting(applicationName, settingName, userName, valueBlob);
                if (!bResult)
                {
                    // Any false result is reported as a missing setting, whatever the server's
                    // reason.
                    LastErrorMessage = string.Format(CultureInfo.CurrentCulture, "The OEM application setting \"{0}:{1}:{2}\" does not exist.", applicationName, settingName, userName);
                }
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bResult;
        }
        #endregion
        #endregion
    }
}
