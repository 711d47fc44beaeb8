// Stand-ins for Acr.UserDialogs, Plugin.Permissions and Plugin.CurrentActivity: each keeps what it
// is told (the loading indicator, the permission answers, the current activity).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Plugin.Permissions.Abstractions;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public static void Init(Activity activity) { }

        public bool IsLoading { get; private set; }
        public string LoadingTitle { get; private set; }

        public void ShowLoading(string title)
        {
            IsLoading = true;
            LoadingTitle = title;
        }

        public void HideLoading() => IsLoading = false;
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Activity Activity { get; set; }

        public void Init(Activity activity, Bundle bundle) => Activity = activity;
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { LocationWhenInUse }

    public enum PermissionStatus { Denied, Granted, Unknown }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        readonly Dictionary<Permission, PermissionStatus> statuses = new Dictionary<Permission, PermissionStatus>();

        public static CrossPermissions Current { get; } = new CrossPermissions();

        /// <summary>
        /// What the user answers when asked for a permission.
        /// </summary>
        public PermissionStatus Answer { get; set; } = PermissionStatus.Granted;

        /// <summary>
        /// Unlike Plugin.Permissions, which asks the OS, this stub returns Unknown until a
        /// permission has been requested here.
        /// </summary>
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(statuses.GetValueOrDefault(permission, PermissionStatus.Unknown));
        }

        /// <summary>
        /// No system prompt is shown: every requested permission simply gets Answer.
        /// </summary>
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            foreach (var permission in permissions)
            {
                statuses[permission] = Answer;
            }
            return Task.FromResult(permissions.ToDictionary(p => p, p => statuses[p]));
        }
    }
}
