using System;

namespace Zalleren.Net2.CommsServer
{
    public static partial class DatabaseUpdater
    {
        /// <summary>
        /// Runs the start-up repairs and resets of the database in the order they are declared.
        /// Returns true when a step changed what the controllers hold (anti-passback, alarm
        /// integration, areas, the ACU table index, the multizone configuration or the Wiegand
        /// settings), so that ApplyDatabaseUpdates reinstates the devices.
        /// </summary>
        private static bool InitialiseDatabase()
        {
            bool devicesChanged = false;
            try
            {
                SetUIVUserPassword();
                DeleteOrphanedControlUnitSessions();
                DeleteObsoleteDesktopReaderActions();
                UpdateNullActionTimes();
                devicesChanged |= ResetAntiPassback();
                devicesChanged |= ResetAlarmIntegration();
                devicesChanged |= ResetAreas();
                ResetUserDepartments();
                UpdateTimesheetSettings();
                RepairUserTokenAssignments();
                devicesChanged |= RepairACUTableIndex();
                DeleteObsoleteActions();
                DeleteObsoleteUserImages();
                DeleteObsoleteRegistryEntries();
                RepairAccessLevelMembers();
                RepairSystemAccounts();
                DeleteExpiredActions();
                AddActions();
                AddAPBResetActions();
                devicesChanged |= CheckMultizoneConfiguration();
                devicesChanged |= CheckWiegandSettingsModified();
                UpdateVehicleRegistration();
                UpdateDbFirmwareVersions();
                UpdateOperatorPasswordsToHash();
                UpdateLEDStyle();
                ResetDevicesUsingToggleAndAPB();
            }
            catch (Exception ex)
            {
                _logger.Error("InitialiseDatabase", ex);
            }

            return devicesChanged;
        }
    }
}
