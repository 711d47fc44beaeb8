/*
 * Shares PNG images through the Android share chooser. Each Show overload writes every non-null
 * byte array to a fixed file name in the public Pictures directory, turns the file into a content
 * URI through the app's FileProvider, collects the URIs in a Java list and sends them as a
 * multiple-send intent wrapped in a chooser. Files are overwritten on each call, so repeated
 * shares reuse the same paths.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using AndroidX.Core.Content;
using Java.IO;
using DALRENEX.Util;
using Console = System.Console;
using Environment = Android.OS.Environment;
using FileProvider = AndroidX.Core.Content.FileProvider;
using File = System.IO.File;
using IOException = System.IO.IOException;
using Path = System.IO.Path;
using Uri = Android.Net.Uri;

namespace DALRENEX.Droid.Data
{
    /// <summary>
    /// Activity is the base type, but all work goes through the application context captured in the
    /// constructor.
    /// </summary>
    public class IShareService : Activity, IShare
    {
        private readonly Context _context;


        public IShareService()
        {
            _context = Application.Context;
        }

        /// <summary>
        /// Sends zero, one or two images depending on which arrays are non-null; with both null the
        /// chooser still opens with an empty stream list. The method is async void, so callers get
        /// control back at the first await, before the chooser opens.
        /// </summary>
        public async void Show(byte[] image1, byte[] image2)
        {
            string imageType = "image/png";

            var uris = new Android.Runtime.JavaList<IParcelable>();
            Intent intent = new Intent(Intent.ActionSendMultiple);
            intent.SetType(imageType);

            if (image1 != null)
            {
                // The file name image1.png is shared with the one-image overload, so the two
                // overloads overwrite each other's file.
                string extStorageDirectory = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures).AbsolutePath;
                string fileName = "image1.png";
                string filePath = Path.Combine(extStorageDirectory, fileName);
                Log.Error("", filePath);
                // FileMode.Create truncates an existing file, so a shorter image leaves no
                // trailing bytes from the previous one.
                FileStream fs = new FileStream(filePath, FileMode.Create);
                await fs.WriteAsync(image1, 0, image1.Length);
                fs.Close();
                Console.WriteLine();
                Console.WriteLine("Uri is1 " + _context.ApplicationContext.PackageName + ".fileprovider");
                Console.WriteLine();
                // The authority is the package name plus .fileprovider; GetUriForFile throws if no
                // provider with that authority covers the path, so the manifest and its path
                // configuration must match.
                Uri uri = FileProvider.GetUriForFile(_context, _context.ApplicationContext.PackageName + ".fileprovider", new Java.IO.File(filePath));
                Console.WriteLine();
                Console.WriteLine("Uri is2 " + uri.ToString());
                Console.WriteLine();

                // Add the URI to the Intent.

                uris.Add(uri);

            }

            if (image2 != null)
            {
                string extStorageDirectory = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures).AbsolutePath;
                string fileName = "image2.png";
                string filePath = Path.Combine(extStorageDirectory, fileName);
                Log.Error("", filePath);
                FileStream fs = new FileStream(filePath, FileMode.Create);
                await fs.WriteAsync(image2, 0, image2.Length);
                fs.Close();
                Console.WriteLine();

                Console.WriteLine();
                Console.WriteLine("Uri is3 " + _context.ApplicationContext.PackageName + ".fileprovider");
                Console.WriteLine();
                Uri uri = FileProvider.GetUriForFile(_context, _context.ApplicationContext.PackageName + ".fileprovider", new Java.IO.File(filePath));
                Console.WriteLine();
                Console.WriteLine("Uri is4 " + uri.ToString());
                Console.WriteLine();
                // Add the URI to the Intent.

                uris.Add(uri);
            }


            // Lets the receiving app read the content URIs, which it otherwise could not open.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);

            Intent shareIntent = Intent.CreateChooser(intent, "Share with...");
            shareIntent.SetFlags(ActivityFlags.ClearTop);
            // NewTask is required because the activity is started from the application context
            // rather than from an activity.
            shareIntent.AddFlags(ActivityFlags.NewTask);
            
            _context.StartActivity(shareIntent);
        }

        /// <summary>
        /// Same path as the two-image overload, limited to image1.png; the intent still uses the
        /// multiple-send action with a list of at most one URI.
        /// </summary>
        public async void Show(byte[] image1)
        {

                string imageType = "image/png";

                var uris = new Android.Runtime.JavaList<IParcelable>();
                Intent intent = new Intent(Intent.ActionSendMultiple);
                intent.SetType(imageType);

                if (image1 != null)
                {
                    string extStorageDirectory = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures).AbsolutePath;
                    string fileName = "image1.png";
                    string filePath = Path.Combine(extStorageDirectory, fileName);
                    Log.Error("", filePath);
                    FileStream fs = new FileStream(filePath, FileMode.Create);
                    await fs.WriteAsync(image1, 0, image1.Length);
                    fs.Close();
                     
                    Uri uri = FileProvider.GetUriForFile(_context, _context.ApplicationContext.PackageName + ".fileprovider", new Java.IO.File(filePath));
                     
                    // Add the URI to the Intent.

                    uris.Add(uri);

                }

              
                intent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);

                Intent shareIntent = Intent.CreateChooser(intent, "Share with...");
                shareIntent.SetFlags(ActivityFlags.ClearTop);
                shareIntent.AddFlags(ActivityFlags.NewTask);

                _context.StartActivity(shareIntent);
        }
    }
}
