/*
 * Schedules periodic telemetry uploads using static state that every instance shares. Start reads
 * the enabled flag from TelemetryManager and calls Setup. Setup computes the next due date and,
 * the first time telemetry is on, creates a repeating timer. StateChanged events rerun Setup with
 * the new flag. Each tick checks that an upload is due and an internet connection exists, then
 * pauses the timer, collects and uploads data through DataManager, records the date on success and
 * resumes.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using log4net;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Telemetry {
	public class TelemetryDataShare {
		private static object _lock = new object();
		private static bool telemetryEnabled;
		private static System.Timers.Timer uploadTimer;

		private static DateTime? lastUpload;
		private static DateTime? nextUpload;

		private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private static void onStateChanged(TelemEventArgs e) {
			telemetryEnabled = e.State;
			Setup();
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		/// <remarks>Permits listening for changes in TelemetryManager.TelemetryEnabled</remarks>
		public TelemetryDataShare() {
			TelemetryManager.StateChanged += onStateChanged;
		}

		public static void Start() {
			// Subscribe to changes
			TelemetryManager.StateChanged += onStateChanged;
			telemetryEnabled = TelemetryManager.TelemetryEnabled;
			Setup();
		}

		private static void Setup() {
			// The interval is in milliseconds, as System.Timers.Timer expects, and is only used
			// when the timer is first created.
			int TickInterval = Net2.Models.VersionInfo.ProductNum((int)ProductNum.PCOREPRO_PROD_NUM);

			if (telemetryEnabled) {
				lastUpload = TelemetryManager.LastUpload; // retrieve last upload record (supplies DateTime directly to calculate next upload)
				nextUpload = TelemetryManager.NextUploadDate(lastUpload);

				// configure the timer only once telemetry is enabled
				if(uploadTimer == null) {
					uploadTimer = new System.Timers.Timer(TickInterval);
					uploadTimer.Elapsed += OnTimedEvent;
					uploadTimer.AutoReset = true;
				}
			}

			// The timer exists only after telemetry was first enabled, so a later disable just
			// stops ticks rather than disposing it.
			if (uploadTimer != null)
				uploadTimer.Enabled = telemetryEnabled;
		}

		private static async void OnTimedEvent(Object source, ElapsedEventArgs e) {
			// Continue only if it is time to upload, OR there has never been an upload
			if(!telemetryEnabled || !TelemetryManager.Run(nextUpload)) {
				if (TelemetryManager.LastUpload.HasValue)
					return;
			}

			logger.Debug("Upload scheduled - Compare Timer vs Last Upload Date");

			if (!NetworkFunctions.HasInternetConnection()) {
				logger.Info("Telemetry gathering activated, but no internet is available");
				return;
			}

			// The timer is paused while awaiting so that further ticks cannot start a second
			// upload.
			uploadTimer.Enabled = false;

			Task<Net2.Models.AzureStorage.TelemetrySummaryRow> sysInfoSummary = DataManager.CollectData();
			var result = await DataManager.UploadDataAsync(await sysInfoSummary);

			if (result) {
				lastUpload = DateTime.Now;
				TelemetryManager.StoreLastUploadDate(lastUpload.Value);
			}

			// After a failed upload, lastUpload is unchanged, so the due date is recomputed from
			// the previous successful upload.
			nextUpload = TelemetryManager.NextUploadDate(lastUpload);
			uploadTimer.Enabled = true;
		}
	}
}
