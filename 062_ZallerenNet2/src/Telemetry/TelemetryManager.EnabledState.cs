using System;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.Telemetry
{
    public static partial class TelemetryManager
    {
        public delegate void StateChangeEventHandler(TelemEventArgs e);

        private static bool stateLoaded = false;

        /// <summary>
        /// Loads the stored data-sharing state on first use (where SetTelemetryDataShare saves it);
        /// after that the cached flag is returned. A failed read reports false and is tried again.
        /// </summary>
        private static bool IsTelemetryEnabled()
        {
            lock (_lock)
            {
                if (!stateLoaded)
                {
                    try
                    {
                        var storedState = DataProvider.GetApplicationSetting(SETTING_APPLICATION_NAME, SETTING_USER_NAME, SETTING_SETTING_NAME);
                        telemetryEnabled = storedState != null && BitConverter.ToBoolean(storedState, 0);
                        stateLoaded = true;
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Reading Telem State", ex);
                        return false;
                    }
                }

                return telemetryEnabled;
            }
        }
    }
}
