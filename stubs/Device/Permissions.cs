// Stand-in for Plugin.Permissions: a permission is not granted until it is requested, then the
// user grants it; the answers are kept while the app runs. PELVOVIO_PERMISSIONS=denied: the user
// has turned every permission down.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
    public enum Permission { Unknown, Camera, Location, LocationWhenInUse, Storage }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission { }
    public class LocationWhenInUsePermission : BasePermission { }
    public class StoragePermission : BasePermission { }
    public class CameraPermission : BasePermission { }

    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();
        readonly HashSet<Type> granted = new HashSet<Type>();
        static bool Denied => Environment.GetEnvironmentVariable("PELVOVIO_PERMISSIONS") == "denied";

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
        {
            if (Denied)
                return Task.FromResult(PermissionStatus.Denied);
            lock (granted)
                return Task.FromResult(granted.Contains(typeof(T)) ? PermissionStatus.Granted : PermissionStatus.Unknown);
        }

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            if (Denied)
                return Task.FromResult(PermissionStatus.Denied);
            lock (granted)
                granted.Add(typeof(T));
            return Task.FromResult(PermissionStatus.Granted);
        }

        /// <summary>No rationale is asked for before a request.</summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);
    }
}
