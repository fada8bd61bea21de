/*
 * Resolves a user-facing file name for a URI string. It first asks the content provider for the
 * display name, and if that gives nothing usable, it falls back to the last segment of the URI
 * path.
 */
using System.IO;
using Android.Content;
using Android.Net;
using Android.Provider;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(FileNameService))]

namespace garbeRex.Patient.Droid.Services
{
    public class FileNameService : IFileName
    {
        public string Get(string path)
        {
            var uri = Android.Net.Uri.Parse(path);

            string result = null;
            string[] projection = { MediaStore.IMediaColumns.DisplayName };

            // The current activity's ContentResolver runs the query, so an activity must be
            // available.
            var cursor = CrossCurrentActivity.Current.Activity.ContentResolver.Query(uri, projection, null, null, null);
            try
            {
                if (cursor != null)
                {
                    cursor.MoveToFirst();

                    int columnIndex = cursor.GetColumnIndex(projection[0]);
                    if (columnIndex > -1)
                    {
                        result = cursor.GetString(columnIndex);
                    }
                }
            }
            finally
            {
                if (cursor != null)
                    cursor.Close();
            }

            if (string.IsNullOrWhiteSpace(result))
            {
                if (uri.Path is not null)
                    result = Path.GetFileName(uri.Path);
            }

            return result;
        }
    }
}
