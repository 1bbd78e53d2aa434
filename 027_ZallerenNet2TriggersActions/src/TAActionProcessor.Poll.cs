using System;
using System.Data;
using System.Threading;
using System.Xml;
using Zalleren.Net2.CommsServer;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.TriggersActions
{
    /// <summary>
    /// The poll loop and the dispatch from a due rule action to its command. Not in the source;
    /// written from the builders and helpers in TAActionProcessor.cs, which only these use.
    /// </summary>
    public partial class TAActionProcessor
    {
        /// <summary>
        /// Reads the due rule actions (rows of the tbAction layout ActionDetail reads) every 500 ms
        /// until Stop clears the flag or the application shuts down. A failed pass is logged and
        /// the loop carries on.
        /// </summary>
        private void PollDatabaseParallelThreadWorker()
        {
            while (_runPollDatabaseThread && !App.ShuttingDown)
            {
                try
                {
                    using (DataSet ds = DataProvider.GetDataSet("net2TAActionGet"))
                    {
                        foreach (DataRow row in ds.Tables[0].Rows)
                        {
                            ProcessAction(new ActionDetail(row));
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.ErrorFormat("Exception TAActionProcessor.PollDatabaseParallelThreadWorker: {0}", e.Message);
                }

                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// An expired action, or a delayed one whose trigger no longer holds, is deleted unrun.
        /// Otherwise the action's command is built and raised (wired and wireless doors go to
        /// their own events) or written, and the action is deleted as processed.
        /// </summary>
        internal void ProcessAction(ActionDetail action)
        {
            if (action.Expires != null && action.Expires.Value < DateTime.Now)
            {
                DeleteAction(action, DeleteActionReasons.Expired);
                return;
            }

            var trigger = new TriggerDetail(action);

            if (action.IsDelayed && trigger.ValidateTrigger && !new TriggerValidation().TriggerStillValid(trigger))
            {
                DeleteAction(action, DeleteActionReasons.TriggerNotValid);
                return;
            }

            _logger.InfoFormat("Processing action {0} ({1}) of rule {2}", action.ActionID, action.ActionType, action.RuleID);

            switch (action.ActionType)
            {
                case ActionTypeEnum.ActivateRelay:
                case ActionTypeEnum.DeactivateRelay:
                    RaiseRunActionEvent(GetControlDoorRelayXMLDocument(GetACURelaysForRule(trigger)));
                    break;

                case ActionTypeEnum.ActivateOutput:
                case ActionTypeEnum.DeactivateOutput:
                    AddControlIOBoardOutputsCommand(GetIOBoardOutputsForRule(trigger));
                    break;

                case ActionTypeEnum.ControlDoor:
                case ActionTypeEnum.SetDoorMode:
                case ActionTypeEnum.ReturnDoorToMode:
                case ActionTypeEnum.ReturnDoorToModeAll:
                    ControlDoors(action, trigger);
                    break;

                case ActionTypeEnum.StartLockdown:
                case ActionTypeEnum.EndLockdown:
                    RaiseRunActionEvent(GetLockdownXMLDocument(action));
                    break;

                case ActionTypeEnum.EmailFor:
                case ActionTypeEnum.SMSFor:
                    RaiseRunActionEvent(GetSendMessageXMLDocument(action));
                    break;

                case ActionTypeEnum.SoundOnServerFor:
                    XmlDocument sound = GetPlaySoundOnServerXMLDocument(action);
                    if (sound != null)
                    {
                        RaiseRunActionEvent(sound);
                    }
                    break;

                case ActionTypeEnum.GrantTemporaryAccess:
                case ActionTypeEnum.RevokeTemporaryAccess:
                    bool allow = action.ActionType == ActionTypeEnum.GrantTemporaryAccess;
                    RaiseRunActionEvent(GetSetTemporaryAccessXMLDocument(
                        GetTempAccessUsersForRule(action),
                        GetAccessLevelForRule(action),
                        allow,
                        GetTempAccessExipryDateTimeForRule(action),
                        action.RuleID));
                    break;

                case ActionTypeEnum.PostEvent:
                    AddSpecificTimeActions(trigger);
                    break;

                case ActionTypeEnum.CreateEvent:
                case ActionTypeEnum.Xml:
                    RaiseRunActionEvent(action.DataEx);
                    break;
            }

            DeleteAction(action, DeleteActionReasons.Processed);
        }

        /// <summary>
        /// The rule's door control type picks the command; wired doors and wireless locks get one
        /// each. A toggle has no wireless form.
        /// </summary>
        private void ControlDoors(ActionDetail action, TriggerDetail trigger)
        {
            var doors = GetDoorInfoForRule(action);

            switch (trigger.ControlDoorType)
            {
                case ControlDoorEnum.Open:
                    RaiseRunActionEvent(GetOpenDoorsXMLDocument_Wired(doors, trigger));
                    RaiseRunWirelessActionEvent(GetOpenDoorsXMLDocument_Wireless(doors));
                    break;
                case ControlDoorEnum.HoldOpen:
                    RaiseRunActionEvent(GetHoldOpenDoorsXMLDocument_Wired(doors, trigger));
                    RaiseRunWirelessActionEvent(GetHoldOpenDoorsXMLDocument_Wireless(doors));
                    break;
                case ControlDoorEnum.Close:
                    RaiseRunActionEvent(GetCloseDoorsXMLDocument_Wired(doors));
                    RaiseRunWirelessActionEvent(GetCloseDoorsXMLDocument_Wireless(doors));
                    break;
                case ControlDoorEnum.Toggle:
                    RaiseRunActionEvent(GetToggleDoorRelayXMLDocument_Wired(doors, trigger));
                    break;
            }
        }
    }
}
