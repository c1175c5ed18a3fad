// Stand-in for Xamarin.Essentials' DeviceInfo: describes the app's host as an Android phone.
using System;

namespace Xamarin.Essentials
{
    public sealed class DevicePlatform
    {
        private readonly string _name;

        private DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public override string ToString() => _name;
    }

    public sealed class DeviceIdiom
    {
        private readonly string _name;

        private DeviceIdiom(string name) => _name = name;

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public override string ToString() => _name;
    }

    /// <summary>
    /// Xamarin.Essentials reads these from the device; here they are fixed or taken from the host.
    /// </summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;

        public static string Manufacturer => "Generic";

        public static string Model => Environment.MachineName;

        public static string VersionString => Environment.OSVersion.Version.ToString();
    }
}
