using System;
using System.IO;
using System.Threading;
using Android;
using Android.App;
using Android.Views;
using DALRENEX.Droid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DALRENEX.Tests
{
    /// <summary>
    /// Starts the app on a fresh device stand-in, as the host does.
    /// </summary>
    static class Device
    {
        /// <summary>
        /// The app runs without the test runner's synchronization context, as on the device,
        /// where the runner would otherwise wait for the app's endless async loops.
        /// </summary>
        public static Activity Start()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            Host.PowerOn(Path.Combine(Path.GetTempPath(), "dalrenex-tests", Guid.NewGuid().ToString("N")));
            return Relaunch();
        }

        public static Activity Relaunch() => Host.Launch(typeof(MainActivity).Assembly);

        public static void Until(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        public static T Find<T>(View view) where T : View
        {
            if (view is T found)
            {
                return found;
            }
            if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    var child = Find<T>(group.GetChildAt(i));
                    if (child != null)
                    {
                        return child;
                    }
                }
            }
            return null;
        }
    }
}
