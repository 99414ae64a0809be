// Stand-in for Xamarin.Essentials (the served package is only a reference build whose every call
// throws here): network state, fixed facts about the phone and the app, and permissions (granted).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) { NetworkAccess = access; }
        public NetworkAccess NetworkAccess { get; }
    }

    /// <summary>The phone's network; switched by PhoneHooks.NetworkAccess.</summary>
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void SetNetworkAccess(NetworkAccess access)
        {
            if (access == NetworkAccess) return;
            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }

    public readonly struct DevicePlatform
    {
        private readonly string _name;
        private DevicePlatform(string name) { _name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public override string ToString() => _name;
    }

    public static class DeviceInfo
    {
        public static string Manufacturer => "CalreRel";
        public static string Model => "Text phone";
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static string VersionString => "10";
    }

    public static class AppInfo
    {
        public static string VersionString => VersionTracking.CurrentVersion;
    }

    /// <summary>The app as installed on this phone: one version, never updated.</summary>
    public static class VersionTracking
    {
        public static string CurrentVersion => "1.0.0";
        public static string CurrentBuild => "1";
        public static string PreviousVersion => null;
        public static IEnumerable<string> VersionHistory => new[] { CurrentVersion };
    }

    public enum PermissionStatus { Denied, Granted }

    /// <summary>The phone grants every permission the app asks for.</summary>
    public static class Permissions
    {
        public abstract class BasePermission { }

        public sealed class StorageWrite : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);
    }
}
