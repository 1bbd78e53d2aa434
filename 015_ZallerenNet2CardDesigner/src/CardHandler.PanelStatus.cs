using System.Collections;

namespace Zalleren.Net2.CardDesigner
{
    public partial class CardHandler
    {
        /// <summary>MainHandler subscribes to the card it opens or creates.</summary>
        public void SubscribeToMainEvent(MainEventHandler handler)
        {
            ((IControlPanel)this).SubscribeToMainEvent(handler);
        }

        /// <summary>
        /// The card-specific commands and whether each is available now, as "True"/"False" keyed by
        /// PanelItemType (the keys MainHandler.ResetPanelStatus clears): copy and cut need a
        /// selection, aligning and sizing need a primary item and another selected one, the layer
        /// commands one selected item, undo and redo what the undo list holds.
        /// </summary>
        public Hashtable GetPanelStatus()
        {
            Hashtable hashtable = new Hashtable();
            bool selected = _selectList.Count > 0;
            bool several = _selectList.Count > 1 && _primaryItem != null;
            bool single = _selectList.Count == 1;

            hashtable.Add(PanelItemType.EditCopy, selected.ToString());
            hashtable.Add(PanelItemType.EditCut, selected.ToString());
            hashtable.Add(PanelItemType.EditUndo, _undoList.CanUndo().ToString());
            hashtable.Add(PanelItemType.EditRedo, _undoList.CanRedo().ToString());
            hashtable.Add(PanelItemType.ConfigWorkedMmActive, (MainHandler.Config.ActiveUnitType == Config.UnitType.mm).ToString());
            hashtable.Add(PanelItemType.ConfigWorkedInchActive, (MainHandler.Config.ActiveUnitType == Config.UnitType.inch).ToString());
            hashtable.Add(PanelItemType.AlignXLeft, several.ToString());
            hashtable.Add(PanelItemType.AlignXCentre, several.ToString());
            hashtable.Add(PanelItemType.AlignXRight, several.ToString());
            hashtable.Add(PanelItemType.AlignYTop, several.ToString());
            hashtable.Add(PanelItemType.AlignYCentre, several.ToString());
            hashtable.Add(PanelItemType.AlignYBottom, several.ToString());
            hashtable.Add(PanelItemType.AlignSizeX, several.ToString());
            hashtable.Add(PanelItemType.AlignSizeY, several.ToString());
            hashtable.Add(PanelItemType.AlignSizeBoth, several.ToString());
            hashtable.Add(PanelItemType.AlignScreenCentreX, selected.ToString());
            hashtable.Add(PanelItemType.BringForward, single.ToString());
            hashtable.Add(PanelItemType.BringToFront, single.ToString());
            hashtable.Add(PanelItemType.SendBackward, single.ToString());
            hashtable.Add(PanelItemType.SendToBack, single.ToString());
            hashtable.Add(PanelItemType.DocumentClose, true.ToString());
            hashtable.Add(PanelItemType.DocumentSave, true.ToString());
            hashtable.Add(PanelItemType.DocumentPrint, true.ToString());
            hashtable.Add(PanelItemType.Locked, (GetAggregatePropertyValue(PropertyType.Locked) == bool.TrueString).ToString());

            return hashtable;
        }
    }
}
