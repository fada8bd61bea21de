/*
 * Lets shared code pick one document through the Android system picker and get back its bytes and
 * display name. PickFile starts the picker for a result and returns a task from a static
 * TaskCompletionSource. The activity's result handler must later call ProcessIntent, which reads
 * the chosen content and completes that task. Only one pick is pending at a time, so starting a
 * new one completes the previous task with null, and a cancelled or empty result also yields null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Android.Provider;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services;
using garbeRex.Patient.Services;
using garbeRex.Patient.Utils;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(CrossFilePickerService))]

namespace garbeRex.Patient.Droid.Services
{
    public class CrossFilePickerService : ICrossFilePicker
    {
        /// <summary>
        /// The source is static because ProcessIntent is static and is called from the activity,
        /// not from this instance.
        /// </summary>
        private static TaskCompletionSource<CrossFilePickerFile> _taskCompletionSource;

        public Task<CrossFilePickerFile> PickFile(List<CrossFilePickerFileType> allowedTypes)
        {
            // An older pick that got no answer resolves to null, so its caller is not left
            // waiting.
            if (_taskCompletionSource != null)
            {
                _taskCompletionSource.TrySetResult(null);
            }

            _taskCompletionSource = new TaskCompletionSource<CrossFilePickerFile>();

            var intent = new Intent(Intent.ActionOpenDocument);
            intent.SetType("*/*"); // do not change
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            // A list narrows the broad type through ExtraMimeTypes; for example, [Jpeg, Pdf] gives
            // {"image/jpeg", "application/pdf"}. With no list, any type can be chosen.
            if (allowedTypes is not null)
            {
                string[] mimeTypes = new string[allowedTypes.Count];

                for (int index = 0; index < allowedTypes.Count; index++)
                {
                    switch (allowedTypes[index])
                    {
                        case CrossFilePickerFileType.Image:
                            mimeTypes[index] = "image/*";
                            break;
                        case CrossFilePickerFileType.Jpeg:
                            mimeTypes[index] = "image/jpeg";
                            break;
                        case CrossFilePickerFileType.Png:
                            mimeTypes[index] = "image/png";
                            break;
                        case CrossFilePickerFileType.Pdf:
                            mimeTypes[index] = "application/pdf";
                            break;
                    }
                }

                intent.PutExtra(Intent.ExtraMimeTypes, mimeTypes);
            }

            // The activity result handler has to route this request code to ProcessIntent.
            CrossCurrentActivity.Current.Activity.StartActivityForResult(Intent.CreateChooser(intent, "Select file"), MainActivity.PickFileRequestCode);

            return _taskCompletionSource.Task;
        }

        public static void ProcessIntent(Android.App.Activity activity, Intent intent)
        {
            // With no pick in progress, a stray result is ignored.
            if (_taskCompletionSource == null)
                return;

            if (intent == null || intent.Data == null)
            {
                // A result for a pick that is already completed changes nothing.
                _taskCompletionSource.TrySetResult(null);
                return;
            }

            var crossFilePickerFile = new CrossFilePickerFile();
            // The whole file is read into memory before the task completes.
            crossFilePickerFile.FileData = StreamUtils.ReadFully(activity.ContentResolver.OpenInputStream(intent.Data));
            crossFilePickerFile.FileName = GetFileName(activity, intent.Data);

            // TrySetResult has no effect if this task was already completed by a newer PickFile.
            _taskCompletionSource.TrySetResult(crossFilePickerFile);
        }

        /// <summary>
        /// Asks the content provider for the display name, and returns null when there is no cursor
        /// or the provider has no display name column.
        /// </summary>
        private static string GetFileName(Android.App.Activity activity, Android.Net.Uri uri)
        {
            string result = null;
            string[] projection = { MediaStore.IMediaColumns.DisplayName };

            var cursor = activity.ContentResolver.Query(uri, projection, null, null, null);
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
                // The cursor is closed in finally, so it is released even if reading the name
                // throws.
                if (cursor != null)
                    cursor.Close();
            }

            return result;
        }
    }
}
