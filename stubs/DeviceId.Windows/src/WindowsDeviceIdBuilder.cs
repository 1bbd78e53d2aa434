// Stands in for the DeviceId.Windows package (not served here): the members part 034 calls.
// As in that package, the Windows components are added only when the code runs on Windows.
using System;

namespace DeviceId
{
    public class WindowsDeviceIdBuilder
    {
        private readonly DeviceIdBuilder _baseBuilder;

        public WindowsDeviceIdBuilder(DeviceIdBuilder baseBuilder)
        {
            _baseBuilder = baseBuilder ?? throw new ArgumentNullException(nameof(baseBuilder));
        }

        public WindowsDeviceIdBuilder AddComponent(string name, IDeviceIdComponent component)
        {
            _baseBuilder.AddComponent(name, component);
            return this;
        }
    }

    public static class WindowsDeviceIdBuilderExtensions
    {
        public static DeviceIdBuilder OnWindows(this DeviceIdBuilder builder, Action<WindowsDeviceIdBuilder> windowsBuilderConfiguration)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && windowsBuilderConfiguration != null)
            {
                windowsBuilderConfiguration.Invoke(new WindowsDeviceIdBuilder(builder));
            }
            return builder;
        }
    }
}
