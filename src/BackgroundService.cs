/*
 * Starts PeriodicService through the application context, so no activity is needed; the service
 * then runs its resend loop.
 */
using DALRENEX.Services;

namespace DALRENEX.Droid
{
    public class BackgroundService : IBackgroundService
    {
        public void StartBackgroundTasks()
        {

            Android.Content.Intent intent = new Android.Content.Intent(Android.App.Application.Context, typeof(PeriodicService));
            Android.App.Application.Context.StartService(intent);
        }
    }
}
