using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using log4net;
using Zalleren.Net2.EventClientLibrary;
using Zalleren.Net2.EventClientLibrary.EventContainer;
using Zalleren.Net2.EventClientLibrary.Security;
using Zalleren.Net2.Utils.Extensions;
using Zalleren.Remoting.Channel;
using Zalleren.Remoting.RemotingLayerInterfaces;

namespace Zalleren.Net2.OemClientLibrary
{
	public partial class OemClient : IDisposable
	{
		#region Third Party Integration Methods

		/// <summary>
		/// Gets a distinct list of Third Party Integration Applications (in tuple format)
		/// </summary>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public KeyValuePair<int, string>[] ViewThirdPartyApplications()
		{
			KeyValuePair<int, string>[] result;
			var keyValueData = new Dictionary<int, string>();
			try
			{
				var dataSet = _remotingLayer.ViewThirdPartyApplications();

				if (dataSet == null)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
					return null;
				}

				if (dataSet.Tables.Count > 0)
				{
					// ToDictionary throws on a repeated ThirdPartyApplicationId; the catch below
					// then turns that into a null result with the message logged, so the ids from
					// the server must be unique.
					var mappings = dataSet.Tables[0].AsEnumerable().Select(tpApp => new { AppId = tpApp.Field<int>("ThirdPartyApplicationId"), AppName = tpApp.Field<string>("ApplicationName") });
					keyValueData = mappings.ToDictionary(tpSet => tpSet.AppId, tpSet => tpSet.AppName);
				}
				// No tables gives an empty array rather than null; null is kept to mean the call
				// failed.
				result = keyValueData.ToArray();
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
				_logger.Error(ex);
				return null;
			}
			return result;
		}

		/// <summary>
		///     Attaches a third party user reference
		/// </summary>
		/// <param name="net2UserId">The Zalleren Net2 Pro user id.</param>
		/// <param name="tpRef">The 3rd party application reference</param>
		/// <param name="applicationId">The id of the hoste</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool AttachThirdPartyUserRef(int net2UserId, string tpRef, int applicationId)
		{
			try
			{
				var response = _remotingLayer.AttachThirdPartyUserRef(net2UserId, tpRef, applicationId);

				if (!response)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}

				return response;
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
				_logger.Error(ex);
			}
			return false;
		}

		/// <summary>
		///     Detaches a third party user reference
		/// </summary>
		/// <param name="net2UserId">The Zalleren Net2 Pro user id.</param>
		/// <param name="tpRef">The tp REf.</param>
		/// <param name="applicationId">The id of the hosted</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DetachThirdPartyUserRef(int net2UserId, string tpRef, int applicationId)
		{
			try
			{
				var response = _remotingLayer.DetachThirdPartyUserRef(net2UserId, tpRef, applicationId);

				if (!response)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
				}

				return response;
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
				_logger.Error(ex);
			}
			return false;
		}

		/// <summary>
		///     Views the third party user refs.
		/// </summary>
		/// <param name="net2UserId">The net2 user id.</param>
		/// <param name="tpRef">The tp REf.</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ReadOnlyCollection<ThirdPartyReference> ViewThirdPartyUserRefs(int? net2UserId, string tpRef)
		{
			ReadOnlyCollection<ThirdPartyReference> result;
			var references = new List<ThirdPartyReference>();

			try
			{
				// A null user id cannot cross the remoting call, so 0 is sent together with a flag
				// that marks the id as absent.
				var queryUserId = net2UserId != null ? net2UserId.Value : 0;
				// A null reference is sent as an empty string.
				var queryTpRef = tpRef ?? string.Empty;

				var dataSet = _remotingLayer.ViewThirdPartyUserRefs(queryUserId, net2UserId == null, queryTpRef);

				if (dataSet == null)
				{
					LastErrorMessage = _remotingLayer.LastErrorMessage;
					return null;
				}

				if (dataSet.Tables.Count > 0)
				{
					// Field<int> throws on a DBNull UserId or ThirdPartyApplicationId; the catch
					// then returns null for the whole list.
					var mappings = dataSet.Tables[0].AsEnumerable().Select(tpApp =>
						new ThirdPartyReference(
							tpApp.Field<int>("UserId"),
							tpApp.Field<string>("ThirdPartyRef"),
							tpApp.Field<string>("ApplicationName"),
							tpApp.Field<string>("Forename"),
							tpApp.Field<string>("Surname"),
							tpApp.Field<int>("ThirdPartyApplicationId"),
							tpApp.Field<string>("UserImageUrl")));

					references = mappings.ToList();
				}
				result = new ReadOnlyCollection<ThirdPartyReference>(references);
			}
			catch (Exception ex)
			{
				LastErrorMessage = ex.Message;
				_logger.Error(ex);
				return null;
			}
			return result;
		}

		/// <summary>
		/// Validates the provided application name against TPI database characteristics.
		/// </summary>
		/// <param name="appName">The name of the application to use.</param>
		/// <returns>A boolean value indicating whether or not the name is valid.</returns>
		private bool IsThirdPartyAppNameValid(string appName)
		{
			if (appName == null)
			{
				LastErrorMessage = AppsApplicationNameIsRequired;
				return false;
			}

			if (appName.Length <= 0)
			{
				LastErrorMessage = AppsApplicationNameCannotbeBlank;
				return false;
			}

			// The limit of 50 characters is checked after the null and empty checks, so each
			// failure sets its own message.
			if (appName.Length > 50)
			{
				LastErrorMessage = AppsApplicationNameCannotBeMoreThanFiftyCharacters;
				return false;
			}

			return true;
		}

		#region TPI Helpers

		private static int DeriveHashId(string sourceValue, int digitCount, int truncPoint)
		{
			byte[] hashValues;
			// SHA-1 always yields 20 bytes, so the indexes below lie in 0..19.
			using (var sha1 = new SHA1CryptoServiceProvider())
			{
				hashValues = sha1.ComputeHash(Encoding.ASCII.GetBytes(sourceValue));
				sha1.Clear();
			}

			var startIndex = 0;
			var evens = (truncPoint % 4 == 0);
			long hashValue = 0;

			if (evens)
			{
				// When truncPoint is a multiple of 4, reading starts truncPoint/4 bytes from the
				// end, e.g. truncPoint 16 gives start 16 and uses bytes 16 and 18. truncPoint must
				// not exceed 80, or the start index is negative and the loop throws.
				startIndex = hashValues.Length - truncPoint / 4;
			}
			else
			{
				// Any other truncPoint uses the odd-indexed bytes 1, 3, ... 19.
				startIndex = 1;
			}

			for (var i = startIndex; i < hashValues.Length; i += 2)
			{
				hashValue = UpdateHash(hashValue, hashValues[i], evens);
			}

			var hashValueString = hashValue.ToString();

			// Only the last digitCount digits are kept, e.g. 123456789012 with digitCount 6 gives
			// 789012. With digitCount 9 or less the result always fits an int, and int.Parse does
			// not overflow.
			if (hashValueString.Length > digitCount)
			{
				hashValueString = hashValueString.Remove(0, hashValueString.Length - digitCount);
			}

			return int.Parse(hashValueString);
		}

		private static long UpdateHash(long oldValue, byte nextHash, bool evens)
		{
			var hashValue = oldValue;
			// Each byte becomes base-26 digits. For byte 200 the quotient is 7 and the remainder
			// is 18.
			var quotient = Math.DivRem(nextHash, 26, out var remainder);
			// In the even case both digits are appended, as value*676 + 7*26 + 18. Otherwise only
			// the remainder is appended, as value*26 + 18.
			if (evens)
			{
				hashValue *= 26;
				hashValue += quotient;
			}
			hashValue *= 26;
			hashValue += remainder;
			return hashValue;
		}

		private static string BuildTimeslotList(IEnumerable<TimezonesSet.TimeslotsRow> newSlots)
		{
			var timeslotBuilder = new StringBuilder();

			foreach (var timeslot in newSlots)
			{
				// Each slot is written as "start-end-|day", and slots follow each other with no
				// separator, e.g. "800-1700-|1900-2000-|2".
				timeslotBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}-", timeslot.StartTime);
				timeslotBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}-", timeslot.EndTime);
				timeslotBuilder.AppendFormat(CultureInfo.InvariantCulture, "|{0}", timeslot.Day);
			}
			return timeslotBuilder.ToString();
		}
		#endregion TPI Helpers
		#endregion Third Party Integration Methods

		// Invoked when a network exception occurs. This fires a disconnected event implying that all data for
		// all ACUs monitored will now no longer be available since the link between has been broken due to site
		// connection failure.
		// The remoting channel is released and the remoting layers are set to null.
		// The caller must render all ACUs as offline since connection has broken.
		private bool ServerDisconnected()
		{
			_logger.WarnFormat("{0}: Remoting connection has been lost - Server is temporarily not available", _userTicket);

			// The null check makes a repeated disconnect a no-op, so the reference count is
			// decremented and the event raised only once per lost channel.
			if (_remotingChannel != null)
			{
				// The reference count is released before the channel is disposed and unregistered.
				UpdateChannelRefCount(-1);
				_remotingChannel.Dispose(true);
				UnregisterRemotingChannels();
				// With the layers null, any later call through them fails until Initialise
				// rebuilds them.
				_remotingLayer = null;
				_permissionsLayer = null;
				// Force termination of all monitoring loops
				IsOperatorLoggedOn = false;

				// g_objects can be held as open DynamicAssembly and subsequent
				// re-connection issue UnmarshalException when using remoting channel
				System.GC.Collect();

				if (Net2ServerDisconnected != null)
				{
					Net2ServerDisconnected(this, new Net2OemDisconnectedEventArgs(ServerLastChecked, ServerHostName));
					_logger.InfoFormat("{0}: Disconnection event sent from {1}", ClientSessionName + _channelInstanceSeq, ServerHostName);
				}
			}
			// This always returns true, meaning the connection is lost, whether or not a channel
			// existed.
			return true; // Lost connection
		}

		// Issues a request to return diagnostics data to the underlying easproxie(s).
		/// <summary>
		/// <para> Serial Number of the ACU on which to execute diagnostics.<br/></para>
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool RequestEasyproxDiagnostics(uint SerialNumber)
		{
			// This throws a NullReferenceException if called while disconnected, because
			// _remotingLayer is null then.
			var bResult = _remotingLayer.RequestEasyproxDiagnostics(SerialNumber);

			// Use remoting exception error code to report any remoting exceptions to caller
			LastErrorMessage = bResult ? null : _remotingLayer.LastErrorMessage;
			return bResult;
		}

		/// <summary>
		/// Retrieves the server status from the remoting layer and updates the server details from it.
		/// The session ticket is passed when any ACUs are being monitored.
		/// </summary>
		private bool GetServerInfo()
		{
			var serverStatusXml = string.Empty;

			// The ticket is passed only while some ACU is monitored, for either events or status.
			if (_monitoredAcus.Count > 0 || _monitoredStatusAcus.Count > 0)
			{
				serverStatusXml = _remotingLayer.ViewServerStatus(_userTicket);
			}
			else
			{
				serverStatusXml = _remotingLayer.ViewServerStatus();
			}

			var xmlDoc = new XmlDocument();
			// LoadXml throws on an empty or malformed reply. The caller has to handle that
			// exception.
			xmlDoc.LoadXml(serverStatusXml);

			// Add any new elements to the parser if further statuses are implmented in the future
			var productVersionElement = xmlDoc.FirstChild;

			// Only the children of the first node are read. Unknown element names are ignored.
			if (productVersionElement.HasChildNodes)
			{
				foreach (XmlNode statusElement in productVersionElement.ChildNodes)
				{
					switch (statusElement.Name)
					{
						case "DateTime":
							ServerLastChecked = ConvertXmlDate(statusElement.InnerText);
							break;
						case "Net2AppHost":
							ServerHostName = statusElement.InnerText;
							break;
						case "StartTime":
							ServerLastStarted = ConvertXmlDate(statusElement.InnerText);
							break;
						case "EventArray":
							DispatchNotifications(statusElement);
							break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Checks our assumption whether the server is online or not.
		/// Logs attempts to connect, fires a re-connected event.
		/// </summary>
		private bool CheckServerConnection()
		{
			// Reconnection is tried only when authentication is not possible. The reconnected
			// event is raised after Initialise returns, so handlers see the restored layers.
			if (!CanAuthenticate)
			{
				Initialise();

				if (Net2ServerReconnected != null)
				{
					Net2ServerReconnected(this, new Net2OemReconnectedEventArgs(ServerHostName, true));
					_logger.InfoFormat("{0}: Reconnection event sent from {1}", ClientSessionName + _channelInstanceSeq, ServerHostName);
				}
			}
			return true;
		}
	}
}
