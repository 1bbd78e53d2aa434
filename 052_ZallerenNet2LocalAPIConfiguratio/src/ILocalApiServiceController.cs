/*
 * Declares how to read a Windows service's status, start or stop it asynchronously, check whether
 * it is disabled, and be notified when its status changes.
 */
using System;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace Zalleren.Net2.LocalAPI.ConfigurationUtility
{
    internal interface ILocalApiServiceController
    {
        ServiceControllerStatus GetAPIStatus();
        Task StartServiceAsync();
        Task StopServiceAsync();
        bool IsServiceDisabled();
        event EventHandler<ServiceStatusChangedEventArgs> ServiceStatusChanged;
    }
}
