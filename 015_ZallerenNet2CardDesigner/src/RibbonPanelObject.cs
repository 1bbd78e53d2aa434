using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using log4net;
using Zalleren.ApplicationShared;

namespace Zalleren.Net2.CardDesigner
{
    /// <summary>
    /// The designer's ribbon panel: the edit and document commands. A click is
    /// raised to MainHandler as the Parent* event it relays (save and print as the office menu's); UpdateMainPanel and AddedToMainPanel
    /// bring a table of PanelItemType to "True"/"False" that enables or disables the buttons.
    /// </summary>
    public class RibbonPanelObject : RibbonPanel, IControlPanel
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private event MainEventHandler _mainEvent;

        private readonly Dictionary<PanelItemType, ButtonX> _buttons = new Dictionary<PanelItemType, ButtonX>();

        public RibbonPanelObject()
        {
            var flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
            Controls.Add(flow);
            Height = 40;

            AddButton(flow, PanelItemType.EditUndo, MainEventType.ParentUndo);
            AddButton(flow, PanelItemType.EditRedo, MainEventType.ParentRedo);
            AddButton(flow, PanelItemType.EditCut, MainEventType.ParentCut);
            AddButton(flow, PanelItemType.EditCopy, MainEventType.ParentCopy);
            AddButton(flow, PanelItemType.EditPaste, MainEventType.ParentPaste);
            AddButton(flow, PanelItemType.DocumentSave, MainEventType.SaveTemplate);
            AddButton(flow, PanelItemType.DocumentPrint, MainEventType.Print);
            AddButton(flow, PanelItemType.DocumentClose, MainEventType.ParentClose);
        }

        private void AddButton(Control parent, PanelItemType type, MainEventType mainEvent)
        {
            var button = new ButtonX { Text = Language.GetText((int)type), AutoSize = true, Enabled = false };
            button.Click += (sender, e) => _mainEvent?.Invoke(this, new MainEventArgs(mainEvent, type));
            parent.Controls.Add(button);
            _buttons[type] = button;
        }

        void IControlPanel.SubscribeToMainEvent(MainEventHandler handler)
        {
            _mainEvent += handler;
        }

        void IControlPanel.MainCommand(object sender, MainEventArgs args)
        {
            try
            {
                switch (args.MainEvent)
                {
                    case MainEventType.AddedToMainPanel:
                    case MainEventType.UpdateMainPanel:
                        HandlePanelStatus(args.Data as Hashtable);
                        break;
                }
            }
            catch (Exception e)
            {
                _logger.Error(args.ToString(), e);
            }
        }

        private void HandlePanelStatus(Hashtable status)
        {
            if (status == null)
                return;
            foreach (DictionaryEntry entry in status)
            {
                ButtonX button;
                if (entry.Key is PanelItemType && _buttons.TryGetValue((PanelItemType)entry.Key, out button))
                    button.Enabled = bool.TrueString.Equals(entry.Value);
            }
        }
    }
}
