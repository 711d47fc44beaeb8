/*
 * Contracts that platform code implements for shared code: crash reporting, analytics events,
 * starting background sending, the device language, the SQLite connection and sharing one or two
 * images. Shared code fetches some of them, such as the background service and the SQLite
 * connection, through DependencyService.
 */
using System.Collections.Generic;

namespace DALRENEX
{
    public interface ICrashReporting
    {
        bool CrashReportingInit();
        bool CrashReportingMisc();
        void ForceCrash();
    }

    public interface IFirebaseAnalytics
    {
        void SendEvent(string eventId);
        void SendEvent(string eventId, string paramName, string value);
        void SendEvent(string eventId, IDictionary<string, string> parameters);
        void SetUserId(string userId);
    }
}

namespace DALRENEX.Services
{
    public interface IBackgroundService
    {
        void StartBackgroundTasks();
    }

    public interface ILocalize
    {
        string GetCurrentLanguage();
    }

    public interface ISQLiteEx
    {
        SQLite.SQLiteConnection GetConnection();
        SQLite.SQLiteConnection UpdateTables();
    }
}

namespace DALRENEX.Util
{
    public interface IShare
    {
        void Show(byte[] image1, byte[] image2);
        void Show(byte[] image1);
    }
}
