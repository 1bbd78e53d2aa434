using System;

namespace Zalleren.Net2.CardDesigner
{
    /// <summary>
    /// What the framework window (part 031) asks of a hosted component: its ribbon panel, status
    /// bar and office-menu container, a close request it can veto, and a way to ask the host to
    /// exit.
    /// </summary>
    public interface IMainComponent
    {
        object GetRibbonPanel();

        object GetStatusBar();

        object GetOfficeControl();

        void SubscribeToCloseEvent(EventHandler handler);

        /// <summary>True keeps the application open (a save prompt was cancelled).</summary>
        bool ClosingApplication();
    }
}
