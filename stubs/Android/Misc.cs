// Stand-in for the small Android and AndroidX types the app uses: bundles, build version, public
// storage, logging, URIs, Java files, ringtones, NotificationCompat and FileProvider.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android;
using Android.App;
using Android.Content;

namespace Android.OS
{
    public interface IParcelable { }

    public interface IBinder { }

    public class Bundle
    {
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public void PutString(string key, string value) => strings[key] = value;

        public string GetString(string key) => strings.GetValueOrDefault(key);
    }

    public enum BuildVersionCodes { O = 26 }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Host.SdkLevel;
        }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            // This creates the folder, whereas Android only returns the path and leaves creating
            // it to the caller.
            return new Java.IO.File(Directory.CreateDirectory(Path.Combine(Host.ExternalStorage, type)).FullName);
        }
    }
}

namespace Android.Runtime
{
    public class JavaList<T> : List<T> { }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        // Library resource ids need no remapping here: the app's ids are the only ones.
        public static void UpdateIdValues() { }
    }
}

namespace Android.Util
{
    /// <summary>
    /// The device log, written to standard error.
    /// </summary>
    public static class Log
    {
        public static void Debug(string tag, string format, params object[] args)
        {
            Console.Error.WriteLine("D/" + tag + ": " + string.Format(format, args));
        }

        public static void Error(string tag, string message)
        {
            Console.Error.WriteLine("E/" + tag + ": " + message);
        }
    }
}

namespace Android.Net
{
    public class Uri : Android.OS.IParcelable
    {
        readonly string uri;

        Uri(string uri) { this.uri = uri; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uri;
    }
}

namespace Android.Media
{
    public enum RingtoneType { Notification = 2 }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            return Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant() + "_sound");
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { Path = path; }

        public string Path { get; }
        /// <summary>
        /// GetFullPath also folds "." and ".." segments, which Java's getAbsolutePath keeps.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }

            public Builder SetContentTitle(string title) { notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { notification.ContentText = text; return this; }
            public Builder SetTimeoutAfter(long durationMs) { notification.TimeoutAfter = durationMs; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Notification Build() => notification;
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        /// <summary>
        /// Builds content://authority/name/relative-path for a file under one of the paths of the
        /// provider that the manifest declares for this authority; anything else throws.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var provider = Host.Manifest.Descendants("provider")
                .FirstOrDefault(p => (string)p.Attribute(Host.AndroidNs + "authorities") == authority)
                ?? throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            string paths = provider.Element("meta-data").Attribute(Host.AndroidNs + "resource").Value.Split('/')[1];
            // Only external-path roots are read, and the first one that contains the file wins.
            // AndroidX also handles files-path, cache-path and the other kinds, picks the most
            // specific root and encodes the path in the URI.
            foreach (var path in XDocument.Load(Host.ResourceFile("xml", paths)).Root.Elements("external-path"))
            {
                string root = Path.GetFullPath(Path.Combine(Host.ExternalStorage, (string)path.Attribute("path")));
                string relative = Path.GetRelativePath(root, file.AbsolutePath);
                if (!relative.StartsWith(".."))
                {
                    return Android.Net.Uri.Parse("content://" + authority + "/" + (string)path.Attribute("name") + "/" + relative);
                }
            }
            throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
        }
    }
}
