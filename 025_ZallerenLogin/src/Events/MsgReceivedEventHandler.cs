namespace Zalleren.Login.Events
{
    public delegate void MsgReceivedEventHandler(object sender, MsgReceivedEventArgs e);
}
