/*
 * Maps each action type to a localized display text, looked up by GetDescription.
 */
using Zalleren.Net2.CommsServer;
using System;
using System.Collections.Generic;
using Zalleren.Net2.Language;

namespace Zalleren.Net2.TriggersActions
{
    public static class ActionDescription
    {
        /// <summary>
        /// The texts are loaded once, when the class is first used. ReturnDoorToModeAll and
        /// ReturnDoorToMode share one text, and Xml shares the ActivateOutput text.
        /// </summary>
        private static readonly Dictionary<ActionTypeEnum, String> Mdictionary = new Dictionary<ActionTypeEnum, string>
        {
            {ActionTypeEnum.ActivateRelay, Lang.LoadString("actionType_ActivateRelay")},
            {ActionTypeEnum.DeactivateRelay, Lang.LoadString("actionType_DeactivateRelay")},
            {ActionTypeEnum.ActivateOutput, Lang.LoadString("actionType_ActivateOutput")},
            {ActionTypeEnum.DeactivateOutput, Lang.LoadString("actionType_DeactivateOutput")},
            {ActionTypeEnum.ReturnDoorToModeAll, Lang.LoadString("actionType_ReturnDoorToControl")},
            {ActionTypeEnum.ReturnDoorToMode, Lang.LoadString("actionType_ReturnDoorToControl")},
            {ActionTypeEnum.SetDoorMode, Lang.LoadString("actionType_SetDoorMode")},
            {ActionTypeEnum.CreateEvent, Lang.LoadString("actionType_CreateEvent")},
            {ActionTypeEnum.Xml, Lang.LoadString("actionType_ActivateOutput")}
        };

        /// <summary>
        /// Action types with no entry yield an empty string instead of throwing.
        /// </summary>
        public static String GetDescription(ActionTypeEnum action)
        {
            if (!Mdictionary.ContainsKey(action))
            {
                return String.Empty;
            }
            else
            {
                return Mdictionary[action];
            }
        }
    }
}
