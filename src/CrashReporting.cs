/*
 * Wraps Crashlytics setup steps so that each returns true when it threw and false when it
 * succeeded; ForceCrash always throws an ApplicationException.
 */
using System;
using Android.App;
using Firebase.Crashlytics;

namespace DALRENEX.Droid
{
    public class CrashReporting : ICrashReporting
    {
        /// <summary>
        /// Only reads Application.Context; true signals that reading it threw.
        /// </summary>
        public bool CrashReportingInit()
        {
            try
            {
                var appContext = Application.Context;
            }
            catch (Exception ex)
            {
                return true;
            }

            return false;
        }


        public bool CrashReportingMisc()
        {
            try
            {
                FirebaseCrashlytics.Instance.SetCrashlyticsCollectionEnabled(true);
            }
            catch (Exception ex)
            {
                return true;
            }

            return false;
        }

        public void ForceCrash()
        {
            throw new ApplicationException("This is a forced crash");
        }
    }
}
