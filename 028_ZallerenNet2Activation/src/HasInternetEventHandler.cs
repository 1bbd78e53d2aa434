namespace Zalleren.Net2.Activation
{
    /// <summary>
    /// Raised when HasInternetConnectivityAsync completes; the signature of INet2ActivatorEvents.HasInternetAsyncReturnEvent.
    /// </summary>
    public delegate void HasInternetEventHandler(bool value);
}
