// Stand-in for Plugin.Permissions (not served here): CrossPermissions.Current asks for a permission on the
// console like a dialog (prints the question, reads one line from Console.In: 1 or allow grants, anything
// else denies) each time the app requests it until it is allowed, as the phone asks again after a denial.
// Statuses are Xamarin.Essentials' PermissionStatus, so code importing both namespaces names one type.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new ConsolePermissions();
    }

    public class ConsolePermissions : IPermissions
    {
        readonly Dictionary<Permission, PermissionStatus> _answers = new Dictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (_answers)
                return Task.FromResult(_answers.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            lock (_answers)
            {
                foreach (var permission in permissions)
                {
                    if (!_answers.TryGetValue(permission, out var status) || status != PermissionStatus.Granted)
                    {
                        Console.WriteLine($"[permission] Allow access to {permission}?");
                        Console.WriteLine("  1) Allow");
                        Console.WriteLine("  0) Deny");
                        var answer = Console.In.ReadLine()?.Trim().ToLowerInvariant();
                        status = answer == "1" || answer == "allow" ? PermissionStatus.Granted : PermissionStatus.Denied;
                        _answers[permission] = status;
                    }
                    result[permission] = status;
                }
            }
            return Task.FromResult(result);
        }
    }
}
