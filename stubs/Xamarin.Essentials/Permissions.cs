// Stand-in for Xamarin.Essentials.Permissions: a request the phone would show as a system dialog is
// asked on the device stand-in's text screen; the answer is kept for the rest of the run.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DeviceStandIn;

namespace Xamarin.Essentials
{
    public static class Permissions
    {
        static readonly Dictionary<Type, PermissionStatus> statuses = new Dictionary<Type, PermissionStatus>();

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            lock (statuses)
                return Task.FromResult(statuses.TryGetValue(typeof(TPermission), out var status) ? status : PermissionStatus.Unknown);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            lock (statuses)
            {
                if (statuses.TryGetValue(typeof(TPermission), out var status) && status == PermissionStatus.Granted)
                    return Task.FromResult(status);
                var answer = DeviceConsole.Ask($"(permission) Allow the app {typeof(TPermission).Name}? (y/n)");
                status = answer?.Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase) == true ? PermissionStatus.Granted : PermissionStatus.Denied;
                statuses[typeof(TPermission)] = status;
                return Task.FromResult(status);
            }
        }

        public abstract class BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }
    }

    public enum PermissionStatus { Unknown, Denied, Granted }
}
