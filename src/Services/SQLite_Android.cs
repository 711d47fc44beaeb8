/*
 * Gives the app its SQLite connection, seeding the database file in the personal folder from a raw
 * resource bundled with the app. GetConnection copies the resource only when no file exists yet,
 * so the data on the device survives later runs. UpdateTables overwrites an existing file with the
 * bundled copy. Both then open a connection on the same path and use ReadWriteStream for the byte
 * copy.
 */
using System;
using System.IO;
using DALRENEX.Services;
using DALRENEX.Views;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(DALRENEX.Droid.Services.SQLite_Android))]
namespace DALRENEX.Droid.Services
{
    public class SQLite_Android : ISQLiteEx
    {

        public SQLite_Android()
        {

        }
        public SQLite.SQLiteConnection GetConnection()
        {   
            var sqliteFilename = "DALRENEX.db3";
            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); // Documents folder            
            var path = Path.Combine(documentsPath, sqliteFilename);
            Console.WriteLine(path);
            if (!File.Exists(path))
            {             
                var s = Forms.Context.Resources.OpenRawResource(Resource.Raw.DALRENEX);
                FileStream writeStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
                ReadWriteStream(s, writeStream);                
            }

            var conn = new SQLite.SQLiteConnection(path, false);
            return conn;
        }
        public SQLite.SQLiteConnection UpdateTables()
        { // called on update only, we have to empty out all the tables first.
            var sqliteFilename = "DALRENEX.db3";
            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); // Documents folder            
            var path = Path.Combine(documentsPath, sqliteFilename);
            Console.WriteLine(path);
            if (File.Exists(path))
            {
                var s = Forms.Context.Resources.OpenRawResource(Resource.Raw.DALRENEX);
                // Truncate empties the existing file before the copy, so the old contents are
                // fully replaced even when the bundled file is shorter.
                FileStream writeStream = new FileStream(path, FileMode.Truncate, FileAccess.Write);
                ReadWriteStream(s, writeStream);

            }

            var conn = new SQLite.SQLiteConnection(path, false);
            return conn;
        }


        // THis function copy a file from one place to anoter.
        void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            // Copies in 256-byte chunks until Read returns 0 at the end of the stream; for
            // example, a 600-byte resource is written as 256, 256 and 88 bytes.
            int Length = 256;

            Byte[] buffer = new Byte[Length];

            int bytesRead = readStream.Read(buffer, 0, Length);
            // write the required bytes
            while (bytesRead > 0)
            {
                writeStream.Write(buffer, 0, bytesRead);
                bytesRead = readStream.Read(buffer, 0, Length);
            }

            // Both streams are closed here, so callers must not use them after the copy.
            readStream.Close();

            writeStream.Close();

        }


    }
}
