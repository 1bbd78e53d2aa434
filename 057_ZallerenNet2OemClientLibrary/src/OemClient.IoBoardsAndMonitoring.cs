namespace Zalleren.Net2.OemClientLibrary
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using System.Security.Cryptography.X509Certificates;
	using System.Text;
	using System.Xml.Serialization;

	using log4net;
	using Zalleren.Net2.Utils;
	using Zalleren.Remoting.RemotingLayerInterfaces;
	using Zalleren.Remoting.Channel;

	public partial class OemClient : IDisposable
	{
		#region Public methods for OEM client functionality

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool TransferHoliday(int yearOfAdjustment, DateTime priorHolidayYearStart, DateTime priorHolidayYearEnd)
		{
			var tranferredHolidays = false;
			try
			{
				// When the service returns false, its own LastErrorMessage is copied so callers
				// see the reason from the server. A transport exception sets the message from the
				// exception instead.
				tranferredHolidays = _remotingLayer.TransferHoliday(CurrentUserID, yearOfAdjustment, priorHolidayYearStart, priorHolidayYearEnd);
				if(tranferredHolidays == false)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch(Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return tranferredHolidays;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ImportPublicHolidays()
		{
			var importedHolidays = false;
			try
			{
				importedHolidays = _remotingLayer.ImportPublicHolidays();
				if (importedHolidays == false)
					LastErrorMessage = _remotingLayer.LastErrorMessage;
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return importedHolidays;
		}

		/// <summary>
		/// ViewIoBoards returns a dataset containing all I/O boards in the system
		/// with their address, id and type defined as columns. These data are returned
		/// in a dataset (see below).
		/// </summary>
		/// <returns>Returns an dataset containing the ioboard data</returns>
		public IIoBoards ViewIoBoards()
		{
			IoBoards results = null;

			try
			{
				var xml = _remotingLayer.ViewIOBoards();
				if (xml == null)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
					return null;
				}

				var ds = new IoBoardsSet();
				// A null reply means the service failed. Otherwise the XML fills the IoBoard table
				// of the typed set.
				PopulateTypedDataSet(ds, xml, ds.IoBoard.TableName, 0);
				results = new IoBoards(ds);
			}
			catch(Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return results;
		}

		/// <summary>
		/// ViewIoBoardInputs takes a valid IOBoardId and returns a dataset containing 
		/// the input definitions for all inputs defined on the IO Board. The rows return
		/// all the information necessary to allow clients to display the inputs on an 
		/// ioboard. Not all rows will always be applicable, but they have been left in to
		/// allow as much flexibility for future extension as possible. Columns returned:
		///		IOBoardInputsId
		///		IOBoardId
		///		InputNumber
		///		InputMode
		///		InputDebounceMs
		///		InputHardwareAlarms (non relevant for the NET2 product)
		///		InputOperational
		///		Description
		/// </summary>
		/// <param name="ioBoardId">The id of the ioboard for which to return the inputs</param>
		/// <returns>An IOBoardInputs dataset containing all input data</returns>
		public IIoBoardInputs ViewIoBoardInputs(Int32 ioBoardId)
		{
			IoBoardInputs results = null;

			try
			{
				// A negative id is cast to uint and wraps before it is sent.
				var xml = _remotingLayer.ViewIOBoardInputs((uint)ioBoardId);
				if (xml == null)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
					return null;
				}

				var ds = new IoBoardInputsSet();
				PopulateTypedDataSet(ds, xml, ds.IoBoardInput.TableName, 0);
				results = new IoBoardInputs(ds);
			}
			catch(Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return results;
		}

		/// <summary>
		/// ViewIoBoardOutputs takes a valid IOBoardId and returns a dataset containing 
		/// the output definitions for all outputs defined on the IO Board. The rows return
		/// all the information necessary to allow clients to display the output on an 
		/// ioboard. Not all rows will always be applicable, but they have been left in to
		/// allow as much flexibility for future extension as possible. Columns returned:
		///		IOBoardOutputsId
		///		IOBoardId
		///		OutputNumber
		///		OutputMode
		///		OutputRelayTime
		///		OutputInhibit
		///		Description
		/// </summary>
		/// <param name="ioBoardId">The id of the ioboard for which to return the outputs</param>
		/// <returns>An IOBoardOutputs dataset containing all output data</returns>
		public IIoBoardOutputs ViewIoBoardOutputs(Int32 ioBoardId)
		{
			IoBoardOutputs results = null;

			try
			{
				var xml = _remotingLayer.ViewIOBoardOutputs((uint)ioBoardId);
				if (xml == null)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
					return null;
				}

				var ds = new IoBoardOutputsSet();
				PopulateTypedDataSet(ds, xml, ds.IoBoardOutput.TableName, 0);
				results = new IoBoardOutputs(ds);
			}
			catch(Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return results;
		}

		/// <summary>
		/// Activate IO Board Relays
		/// </summary>
		/// <param name="ioBoardId">The ID of the IO Board to activate relays on.</param>
		/// <param name="relaysToActivate">An array of IoBoardRelaySetting structures that detail how long to activate each relay for.</param>
		/// <returns>False if the operation failed - use to get the error string, otherwise true.</returns>
		public Boolean ActivateIoBoardRelays(Int32 ioBoardId, IoBoardRelaySetting[] relaysToActivate)
		{
			Boolean activatedRelays = false;

			try
			{
				// A null or empty array is rejected before any call to the service, and the
				// message is set here rather than taken from the service.
				if(relaysToActivate == null || relaysToActivate.Length == 0)
				{
					LastErrorMessage = "No relays to activate";
					return false;
				}

				var sb = new StringBuilder();
				foreach (var relaySetting in relaysToActivate)
				{
					switch (relaySetting.RelaySetting)
					{
						// Specifically look for off as this does nothing, otherwise 
						// append the details of the requested action
						case IoBoardRelaySettingOptions.Off:
							continue;
						case IoBoardRelaySettingOptions.Toggle:
							// The action attribute is the numeric value of the option cast to
							// Int16, not its name.
							sb.AppendFormat(CultureInfo.InvariantCulture, "<Relay index=\"{0}\" action=\"{1}\"/>", relaySetting.RelayIndex, (Int16)relaySetting.RelaySetting);
							break;
						case IoBoardRelaySettingOptions.TimeBased:
							sb.AppendFormat(CultureInfo.InvariantCulture, "<Relay index=\"{0}\" action=\"{1}\" duration=\"{2}\"/>",
								relaySetting.RelayIndex,
								(Int16)relaySetting.RelaySetting,
								relaySetting.RelayOpenDuration.ToString("0.0", CultureInfo.InvariantCulture));
							break;
					}
				}

				var ioboardXml = sb.ToString();

				// The id is cast to uint, so a negative id wraps to a large value instead of
				// failing here.
				activatedRelays = _remotingLayer.ActivateIoBoardRelays((uint)ioBoardId, ioboardXml);
				if (activatedRelays == false)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}

			return activatedRelays;
		}

		private static ITimezones CreateTimeZoneDataSet(string tzXml)
		{
			DataSet tzDs = null;
			StringReader stringReader = null;
			DataTableReader tableReader = null;

			var timezones = new TimezonesSet();
			try
			{
				tzDs = new DataSet(){Locale = System.Globalization.CultureInfo.InvariantCulture};

				using (stringReader = new StringReader(tzXml))
				{
					tzDs.ReadXml(stringReader);
				}

				// When a second table is present it is loaded into Timeslots before the first
				// table is loaded into Timezones; this order must be kept. With only one table,
				// only Timezones is filled.
				if(tzDs.Tables.Count > 1) //Attempt to Load from second table first.
				{
					tableReader = new DataTableReader(tzDs.Tables[1]);
					timezones.Load(tableReader, LoadOption.OverwriteChanges, timezones.Timeslots);
					tableReader.Dispose();
				}

				//Load from first table.
				tableReader = new DataTableReader(tzDs.Tables[0]);
				timezones.Load(tableReader, LoadOption.OverwriteChanges, timezones.Timezones);

			}
			finally
			{
				// This also disposes the reader from the Timeslots load, which was already
				// disposed; DataTableReader.Dispose may be called more than once without error.
				if(tableReader != null)
				{
					tableReader.Dispose();
				}

				if (tzDs != null)
				{
					tzDs.Dispose();
				}
			}

			// If ReadXml or Load throws, the exception leaves this method after cleanup, so
			// callers must catch it.
			return new Timezones(timezones);
		}

        /// <summary>
        /// Add a new Timezone with the specified name and timeslots
        /// </summary>
        /// <param name="newTimezoneName">Name of the new timezone</param>
        /// <param name="newSlots">New timeslots</param>
        /// <returns>boolean at to whether succeeded or not - if the function call fails then the 
		/// LastErrorMessage property will be set with the detailed failure reason</returns>
        public Boolean AddTimezone(string newTimezoneName, TimezonesSet.TimeslotsRow[] newSlots)
        {
            Boolean bSuccess = false;

            try
            {
                string xml = BuildTimeslotList(newSlots);
                bSuccess = _remotingLayer.AddTimezone(newTimezoneName, xml, CurrentUserID);
				if (bSuccess == false)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}


            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bSuccess;
        }

        /// <summary>
        /// Add the updated name and timeslots to an existing Timezone
        /// </summary>
        /// <param name="timezoneId">The id of the timezone to update</param>
        /// <param name="newTimezoneName">Name of the new timezone</param>
        /// <param name="newSlots">New timeslots</param>
        /// <returns>boolean at to whether succeeded or not - if the function call fails then the 
		/// LastErrorMessage property will be set with the detailed failure reason</returns>
        public Boolean UpdateTimezone(int timezoneId, string newTimezoneName, TimezonesSet.TimeslotsRow[] newSlots)
        {
            var bSuccess = false;
            try
            {
                var xml = BuildTimeslotList(newSlots);

                bSuccess = _remotingLayer.UpdateTimezone(timezoneId, newTimezoneName, xml, CurrentUserID);
                if (bSuccess == false)
                {
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
                }


            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bSuccess;
        }

        /// <summary>
        /// Updates a timzone name for the passed in timezoneId
        /// </summary>
        /// <param name="timezoneId">The id of the timezone to update</param>
        /// <param name="newTimezoneName">The new name of the timezone</param>
        public bool UpdateTimezone(int timezoneId, string newTimezoneName)
        {
            var success = false;
            try
            {
                //We use empty string here because upon the serverside deserialise, empty strings are set to null.
                //In the DAL we check for null not empty strings.
                success = _remotingLayer.UpdateTimezone(timezoneId, newTimezoneName, string.Empty, CurrentUserID);
                if (success == false)
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Updates a timezone with new timeslots for the passed in timezoneId
        /// </summary>
        /// <param name="timezoneId">The id of the timezone to update</param>
        /// <param name="newSlots">The new timeslots of the timezone</param>
        public bool UpdateTimezone(int timezoneId, TimezonesSet.TimeslotsRow[] newSlots)
        {
            var success = false;
            try
            {
                var xml = BuildTimeslotList(newSlots);

                // An empty name leaves the existing name unchanged, just as an empty timeslot list
                // does in the name-only overload.
                success = _remotingLayer.UpdateTimezone(timezoneId, string.Empty, xml, CurrentUserID);
                if (success == false)
                    LastErrorMessage = _remotingLayer.LastErrorMessage;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Deletes an existing Timezone (specified by Id)
        /// </summary>
        /// <param name="timezoneId">Id of the timezone to delete</param>
        /// <returns>boolean at to whether succeeded or not - if the function call fails then the 
		/// LastErrorMessage property will be set with the detailed failure reason</returns>
        public Boolean DeleteTimezone(int timezoneId)
        {
            Boolean bSuccess = false;

            try
            {
                bSuccess = _remotingLayer.DeleteTimezone(timezoneId, CurrentUserID);
				if (bSuccess == false)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}


            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return bSuccess;
        }
		

		/// <summary>
		/// Registers an interest in the events of the ACU with the specified address.
		/// </summary>
		/// <param name="acuAddress">Address of ACU whose events are to be monitored</param>
		/// <returns>Boolean - false if the method fails along with the retrievable error property</returns>
		public Boolean MonitorAcu(Int32 acuAddress)
		{
			Boolean bSuccess = false;

			try
			{
				var proposedInterestKey = (uint)acuAddress;
				// Only one monitor per ACU address is allowed. A duplicate returns false without
				// contacting the service.
				if (_monitoredAcus.ContainsKey(proposedInterestKey) == true)
				{
					LastErrorMessage = string.Format(CultureInfo.InvariantCulture, "Aready monitoring ACU {0}", proposedInterestKey);
					return false;
				}

				var deviceInterest = new DeviceInterest(_userTicket);
				
				// Validity is checked after each criterion so that the report names the first
				// criterion that made the request invalid.
				deviceInterest.AddSearchCriterion(DeviceInterestCriteria.ByDeviceAddress, proposedInterestKey);

				if (deviceInterest.InterestRequestIsValid == false)
				{
					LastErrorMessage = deviceInterest.InterestRequestValidationReport;
					return false;
				}

				// Asks for events of live devices only, not deleted ones.
				deviceInterest.AddSearchCriterion(DeviceInterestCriteria.InterestInDeleted, false);

				if (deviceInterest.InterestRequestIsValid == false)
				{
					LastErrorMessage = deviceInterest.InterestRequestValidationReport;
					return false;
				}

				// Nothing is tracked locally unless the service accepts the interest, so a failed
				// registration can be retried.
				bSuccess = _remotingLayer.RegisterDeviceInterest(deviceInterest.InterestRequestXml);

				if (bSuccess == true)
				{
					//Track the id of the interest for use when monitors are terminated.
					_deviceInterests.Add(deviceInterest.InterestId, this.ClientSessionName + this._channelInstanceSeq.ToString());
					// This is added after _deviceInterests. If the first Add throws on a duplicate
					// InterestId, the ACU is not recorded as monitored.
					_monitoredAcus.Add(proposedInterestKey, deviceInterest.InterestId);
				}
				else
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged here, unlike in the query and relay methods, which only
				// record the message.
				_logger.Error(ex);
				LastErrorMessage = ex.Message;
			}

			return bSuccess;
		}

		/// <summary>
		/// Registers an interest in the status events of the ACU with the specified serial number.
		/// </summary>
		/// <param name="acuSerialNo">Serial number of the ACU whose status events are to be monitored</param>
		/// <returns>Boolean - false if the method fails along with the retrievable error property</returns>
		public Boolean MonitorAcuStatus(Int32 acuSerialNo)
		{
			Boolean bSuccess = false;

			try
			{
				var proposedInterestKey = (uint)acuSerialNo;
				// This dictionary is keyed by serial number and kept separate from _monitoredAcus,
				// so the same ACU can be watched for events and for status at the same time.
				if (_monitoredStatusAcus.ContainsKey(proposedInterestKey) == true)
				{
					LastErrorMessage = string.Format(CultureInfo.InvariantCulture, "Aready monitoring status for ACU {0}", proposedInterestKey);
					return false;
				}

				var deviceInterest = new DeviceInterest(_userTicket);
				deviceInterest.AddSearchCriterion(DeviceInterestCriteria.BySerialNumber, proposedInterestKey);

				if (deviceInterest.InterestRequestIsValid == false)
				{
					LastErrorMessage = deviceInterest.InterestRequestValidationReport;
					return false;
				}

				deviceInterest.AddSearchCriterion(DeviceInterestCriteria.InterestInDeleted, false);

				if (deviceInterest.InterestRequestIsValid == false)
				{
					LastErrorMessage = deviceInterest.InterestRequestValidationReport;
					return false;
				}

				bSuccess = _remotingLayer.RegisterDeviceInterest(deviceInterest.InterestRequestXml);
			
				if (bSuccess == true)
				{
					//Track the id of the interest for use when monitors are terminated.
					_deviceInterests.Add(deviceInterest.InterestId, this.ClientSessionName + this._channelInstanceSeq.ToString());
					_monitoredStatusAcus.Add(proposedInterestKey, deviceInterest.InterestId);
					// This is set once the first status monitor succeeds; nothing here clears it.
					_clientWantsOwnStatusEvents = true;
				}
				else
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				LastErrorMessage = ex.Message;
			}

			return bSuccess;
		}

		/// <summary>
		/// This method calls into the service so that access is permitted on the door that the specified
		/// reader is attached to. 
		/// </summary>
		/// <param name="acuAddress">Address of the specified acu</param>
		/// <param name="readerId">Id of the reader on the acu</param>
		/// <returns>Boolean - true if door opened on reader</returns>
		public Boolean FlashAccessPermitted(Int32 acuAddress, Int32 readerId)
		{
			Boolean bSuccess = false;

			try
			{
				// Both values are cast to uint, so negative inputs wrap rather than being
				// rejected.
				bSuccess = _remotingLayer.FlashAccessPermitted((uint)acuAddress, (uint)readerId);
				if (bSuccess == false)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			return bSuccess;
		}

		/// <summary>
		/// This method calls into the service so that access is denied on the door that the specified
		/// reader is attached to. 
		/// </summary>
		/// <param name="acuAddress">Address of the specified acu</param>
		/// <param name="readerId">Id of the reader on the acu</param>
		/// <returns>Boolean - true if the request succeeded</returns>
		public Boolean FlashAccessDenied(Int32 acuAddress, Int32 readerId)
		{
			Boolean bSuccess = false;

			try
			{
				bSuccess = _remotingLayer.FlashAccessDenied((uint)acuAddress, (uint)readerId);
				if (bSuccess == false)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
			}
			return bSuccess;
		}	

    	[EditorBrowsable(EditorBrowsableState.Never)]
		public int AddThirdPartyApplication(string appName)
		{
			int appId = 0;
			try
			{
				// An invalid name skips the call and returns 0. Whatever IsThirdPartyAppNameValid
				// sets is the only error information.
				if (IsThirdPartyAppNameValid(appName))
				{
					var retValue = _remotingLayer.AddThirdPartyApplication(appName);
					// A return of 0 means the service failed, so 0 is also this method's failure
					// value.
					if (retValue != 0)
					{
						appId = retValue;								
					}
					else
					{
						LastErrorMessage = _remotingLayer.LastErrorMessage;
					}
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
				_logger.Error(ex);				
			}

			return appId;
		}
		
    	[EditorBrowsable(EditorBrowsableState.Never)]
		public bool UpdateThirdPartyApplication(int appId, string appName)
		{
			bool retVal = false;
			try
			{
				// An invalid name returns false without calling the service.
				if (IsThirdPartyAppNameValid(appName))
				{
					retVal = _remotingLayer.UpdateThirdPartyApplication(appId, appName);
					if (retVal == false)
					{
						LastErrorMessage = _remotingLayer.LastErrorMessage;
					}
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
				_logger.Error(ex);
			}

			return retVal;
		}

    	[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DeleteThirdPartyApplication(int appId)
		{
			bool retVal = false;
			try
			{
				retVal = _remotingLayer.DeleteThirdPartyApplication(appId);
				if (retVal == false)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
				_logger.Error(ex);
			}

			return retVal;
		}
		#endregion
	}
}
