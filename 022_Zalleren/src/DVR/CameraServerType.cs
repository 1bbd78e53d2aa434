namespace DVR.OnSSISDk
{
    /// <summary>
    /// The recorder kinds DVRDiscovery can list cameras from; COM callers pass the number through
    /// dvrTypeInt.
    /// </summary>
    public enum CameraServerType
    {
        MilestoneXProtect,
        OnSSI,
        DedictedMicrosNetVu,
        ExacqCameraServer
    }
}
