/*
 * Event data that carries one boolean flag, set through the constructor.
 */
using System;

namespace Zalleren.Net2.Telemetry
{ 
    public class TelemEventArgs : EventArgs
    {
        public bool State { get; set; }
    
        public TelemEventArgs(bool value)
        {
            this.State = value;
        }
    }

}
