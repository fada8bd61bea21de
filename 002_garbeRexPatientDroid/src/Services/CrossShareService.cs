/*
 * Receives files that other apps share into this app and passes them to shared code through the
 * OnFileReceived event. ProcessIntent is called with an incoming intent and collects the stream
 * URIs of a single or multiple send. It reads each one into a CrossShareFile with its bytes and
 * display name, then raises the event. If nothing has subscribed yet, the share is held in static
 * state and delivered as soon as the first handler is added; because this state is static, every
 * instance sees the same subscribers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using Android.Webkit;
using garbeRex.Patient.DependencyServices;
using garbeRex.Patient.Droid.Services;
using garbeRex.Patient.Models;
using garbeRex.Patient.Services;
using Plugin.CurrentActivity;
using Xamarin.Forms;

[assembly: Dependency(typeof(CrossShareService))]

namespace garbeRex.Patient.Droid.Services
{
    public class CrossShareService : ICrossShare
    {
        /// <summary>
        /// Holds at most one share, so a second share that arrives before any subscriber replaces
        /// the first.
        /// </summary>
        static CrossShareEventArgs _delayedShare;

        static EventHandler<CrossShareEventArgs> _onFileReceived;

        public event EventHandler<CrossShareEventArgs> OnFileReceived
        {
            add
            {
                _onFileReceived += value;

                // The held share goes to the whole handler list, which now includes the new
                // handler, and is then dropped so later subscribers do not get it again.
                if (_delayedShare != null)
                {
                    _onFileReceived(CrossShare.Current, _delayedShare);
                    _delayedShare = null;
                }
            }

            remove
            {
                _onFileReceived -= value;
            }
        }

        public static void ProcessIntent(Android.App.Activity activity, Intent intent)
        {
            var extras = intent?.Extras;
            // Intents without extras, such as a normal launch, carry no shared files.
            if (extras == null || extras.IsEmpty)
            {
                return;
            }

            var uris = new List<Android.Net.Uri>();

            if (intent.Action == Intent.ActionSend)
            {
                if (intent.GetParcelableExtra(Intent.ExtraStream) is Android.Net.Uri uri)
                {
                    uris.Add(uri);
                }
            }

            // The two actions exclude each other, so only one of these branches adds URIs.
            if (intent.Action == Intent.ActionSendMultiple)
            {
                var list = intent.GetParcelableArrayListExtra(Intent.ExtraStream);
                if (list != null)
                {
                    foreach (Android.Net.Uri uri in list)
                    {
                        uris.Add(uri);
                    }
                }
            }

            // A send intent with no stream URI raises nothing.
            if (uris.Count > 0)
            {
                var crossShareEventArgs = new CrossShareEventArgs();

                foreach (var uri in uris)
                {
                    var crossShareFile = new CrossShareFile();
                    // Each file is read fully into memory, and its stream is disposed before the
                    // name lookup.
                    using (var stream = activity.ContentResolver.OpenInputStream(uri))
                        crossShareFile.FileData = ReadFully(stream);
                    crossShareFile.FileName = GetFileName(activity, uri);

                    crossShareEventArgs.Files.Add(crossShareFile);
                }

                // With no subscriber yet, the share is kept for the add accessor to deliver.
                if (_onFileReceived == null)
                {
                    _delayedShare = crossShareEventArgs;
                }
                else
                {
                    _onFileReceived(CrossShare.Current, crossShareEventArgs);
                }
            }
        }

        /// <summary>
        /// Copies the rest of the stream into a byte array; the caller keeps ownership of the input
        /// stream.
        /// </summary>
        internal static byte[] ReadFully(Stream input)
        {
            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Works like the picker's lookup: it returns null when the provider gives no cursor or no
        /// display name column.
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
                if (cursor != null)
                    cursor.Close();
            }

            return result;
        }
    }
}
