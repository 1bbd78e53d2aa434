using log4net;
using Zalleren.Net2.Utils;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;

namespace Zalleren.Net2.AirCommsServer
{
	public static class NanoDefaults
	{
		private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

		private const string KeyLocation = "SOFTWARE\\Zalleren Access\\Access Control\\Server";
		/// <summary>
		/// Checks whether the column exists before reading it. When the column is absent, the query
		/// returns 0 under that column name instead of raising an error.
		/// </summary>
		private const string SqlAccessor = "if exists (select * from sys.columns where [object_id] = object_id('[System data]') and Name = N'{0}')\r\n\t\t\t\t\t\t\t\t\t\t\t\tbegin\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tselect {0} from [System data];\r\n\t\t\t\t\t\t\t\t\t\t\t\tend\r\n\t\t\t\t\t\t\t\t\t\t\t\telse\r\n\t\t\t\t\t\t\t\t\t\t\t\tbegin\r\n\t\t\t\t\t\t\t\t\t\t\t\t\tselect \"{0}\" = 0;\r\n\t\t\t\t\t\t\t\t\t\t\t\tend";



		/// <summary>
		/// Value 6 is set in SafeAssignLastResort.
		/// </summary>
		public static int StrongerBridgeCheckThreshold { get; private set; }

		/// <summary>
		/// Gets the minimum number of units ahead of current must be on alternative bridge to suggest moving
		/// </summary>
		public static int CurrentBridgeDeficitThreshold { get; private set; }

		/// <summary>
		/// Gets the min number of samples required to include bridge link qualities in "best bridge" calculation
		/// </summary>
		public static int LinkQualityMinSampleCount { get; private set; }

		/// <summary>
		/// Gets the number samples used for the moving average link quality calculation
		/// </summary>
		public static uint LinkQualityMovingAveCount { get; private set; }

		/// <summary>
		/// Gets the link database writeback period
		/// </summary>
		public static uint LinkQualityDbWritePeriod { get; private set; }

		/// <summary>
		/// Gets the link statistics report period
		/// </summary>
		public static uint LinkQualityStatsReportPeriod { get; private set; }

		/// <summary>
		/// Extract single default value from either database or registry or default to constant
		/// </summary>
		private static int ExtractDefaultFromStore(string valueTag, int constantIfNotFound)
		{
			//Return the database value if it exists and is not zero, otherwise try the registry
			var temp = GetDatabaseValue(valueTag);
			// Zero and negative values both count as not set, so a stored 0 can never override the
			// registry or the constant.
			if (temp > 0)
			{
				return temp;
			}

			//Return the registry value if it exists and is not zero, otherwise default to parameter
			temp = GetRegistryValue(valueTag);
			// The registry value is tried only when the database gives no positive value.
			return (temp > 0) ? temp : constantIfNotFound;
		}

		/// <summary>
		/// Gets a registry value for a given tag
		/// </summary>
		private static int GetRegistryValue(string valueTag)
		{
			return RegistryFunctions.ReadIntFromRegistry(KeyLocation, valueTag);
		}


		/// <summary>
		/// Gets a database value (-1 if doesn't exist) for a given tag
		/// </summary>
		private static int GetDatabaseValue(string valueTag)
		{
			//Assumes value is in [System data] table
			try
			{
				// The -1 passed here is the fallback for an empty result. It is still not
				// positive, so the caller moves on to the registry.
				return DataProvider.ExecuteScalar(string.Format(CultureInfo.InvariantCulture, SqlAccessor, valueTag), -1);
			}
			catch (SqlException)
			{
				// Could happen if service is started before the MSSQL database
			}

			//Default to the known value so that any further comparisons only have to check for positive values
			return 0;
		}

		/// <summary>
		/// Sets every threshold and period from the database, else the registry, else the fixed
		/// value of SafeAssignLastResort.
		/// </summary>
		public static void Initialise()
		{
			SafeAssignLastResort();
			StrongerBridgeCheckThreshold = ExtractDefaultFromStore(nameof(StrongerBridgeCheckThreshold), StrongerBridgeCheckThreshold);
			CurrentBridgeDeficitThreshold = ExtractDefaultFromStore(nameof(CurrentBridgeDeficitThreshold), CurrentBridgeDeficitThreshold);
			LinkQualityMinSampleCount = ExtractDefaultFromStore(nameof(LinkQualityMinSampleCount), LinkQualityMinSampleCount);
			LinkQualityMovingAveCount = (uint)ExtractDefaultFromStore(nameof(LinkQualityMovingAveCount), (int)LinkQualityMovingAveCount);
			LinkQualityDbWritePeriod = (uint)ExtractDefaultFromStore(nameof(LinkQualityDbWritePeriod), (int)LinkQualityDbWritePeriod);
			LinkQualityStatsReportPeriod = (uint)ExtractDefaultFromStore(nameof(LinkQualityStatsReportPeriod), (int)LinkQualityStatsReportPeriod);
		}

		/// <summary>
		/// Fixed values used for every threshold and period when nothing else is assigned.
		/// </summary>
		private static void SafeAssignLastResort()
		{
			StrongerBridgeCheckThreshold = 6;
			CurrentBridgeDeficitThreshold = 3;
			LinkQualityMinSampleCount = 5;
			LinkQualityMovingAveCount = 30;
			LinkQualityDbWritePeriod = 8640;
			LinkQualityStatsReportPeriod = 10;
		}
	}
}
