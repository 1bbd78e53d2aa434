namespace Zalleren.Net2.CardDesigner
{
    public partial class MainHandler
    {
        /// <summary>
        /// Live data raises Repaint when its row or table changes; every open card redraws its
        /// live fields.
        /// </summary>
        private void LiveDataChanged_Handler(object sender, MainEventArgs e)
        {
            foreach (CardHandler cardHandler in _cardHandlers.Values)
            {
                cardHandler.LiveDataChanged();
            }
        }
    }
}
