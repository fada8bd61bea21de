// Stand-in for Android.Content (+ .Res, .PM) and Android.Util: the Context of the app with the
// device's system services, Intents that carry their action, data and extras, the ContentResolver
// over the device's files, and the device's resources (a 1080x2340 screen at density 3).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string PrintService = "print";
        public const string TelecomService = "telecom";

        /// <summary>
        /// The package name is fixed in this stub rather than read from the app's manifest as on
        /// Android.
        /// </summary>
        public virtual string PackageName => "garbeRex.Patient";

        public virtual Context ApplicationContext => Application.Context ?? this;

        public virtual Resources Resources => Resources.System;

        public virtual AssetManager Assets => AssetManager.Device;

        public virtual ContentResolver ContentResolver => ContentResolver.Device;

        /// <summary>The device's services: notifications, telecom and printing.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService:
                    return NotificationManager.Device;
                case TelecomService:
                    return Android.Telecom.TelecomManager.Device;
                case PrintService:
                    return Android.Print.PrintManager.Device;
                // Any other service name gives null in this stub, while Android provides many more
                // system services.
                default:
                    return null;
            }
        }

        public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(intent);

        public virtual void SendBroadcast(Intent intent) => ActivityThread.SendBroadcast(this, intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        ExcludeFromRecents = 0x800000
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        public override bool Equals(object obj) => obj is ComponentName other && other.PackageName == PackageName && other.ClassName == ClassName;

        public override int GetHashCode() => (PackageName + "/" + ClassName).GetHashCode();
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        Bundle _extras;

        public Intent() { }

        public Intent(string action) => Action = action;

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type) => SetClass(packageContext, type);

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string Type { get; set; }

        public ActivityFlags Flags { get; set; }

        /// <summary>The class this intent is addressed to, when it names one.</summary>
        public Type ComponentType { get; private set; }

        /// <summary>The extras; null while none was put, as on Android.</summary>
        public Bundle Extras => _extras;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetClass(Context packageContext, Type type)
        {
            // The package context is ignored and only the class is kept, whereas Android stores a
            // component name built from the context's package and the class.
            ComponentType = type;
            return this;
        }

        public Intent SetType(string type)
        {
            // Setting the MIME type leaves Data in place here, unlike Android, where setting the
            // type clears the data and setting the data clears the type.
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public bool HasExtra(string name) => _extras != null && _extras.ContainsKey(name);

        public string GetStringExtra(string name) => _extras?.GetString(name);

        public Java.Lang.Object GetParcelableExtra(string name) => _extras?.Get(name) as Java.Lang.Object;

        public IList GetParcelableArrayListExtra(string name) => _extras?.Get(name) as IList;

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public Intent PutExtra(string name, Intent value) => Put(name, value);

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) => Put(name, new List<IParcelable>(value));

        Intent Put(string name, object value)
        {
            (_extras ?? (_extras = new Bundle())).Put(name, value);
            return this;
        }
    }

    /// <summary>Receives broadcast intents; the device creates one for each intent it delivers.</summary>
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>The device's content resolver: it reads the device's files through file:// uris (and the
    /// content:// uris of its documents, whose path is the file's), and names them as the documents provider does.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        internal static ContentResolver Device { get; } = new ContentResolver();

        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(LocalPath(uri));

        /// <summary>The display name and size columns of a device file; null for any other uri.</summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var path = LocalPath(uri);
            if (!File.Exists(path))
                return null;

            var columns = projection ?? new[] { Android.Provider.MediaStore.IMediaColumns.DisplayName, Android.Provider.MediaStore.IMediaColumns.Size };
            var row = new object[columns.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i] == Android.Provider.MediaStore.IMediaColumns.DisplayName)
                    row[i] = Path.GetFileName(path);
                else if (columns[i] == Android.Provider.MediaStore.IMediaColumns.Size)
                    row[i] = new FileInfo(path).Length.ToString();
            }

            var cursor = new Android.Database.MatrixCursor(columns);
            cursor.AddRow(row);
            return cursor;
        }

        static string LocalPath(Android.Net.Uri uri)
        {
            if (uri.Scheme == "file" || uri.Scheme == "content" || uri.Scheme == null)
                return uri.Path;
            throw new FileNotFoundException($"No content provider: {uri}");
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        const int StatusBarHeightId = 0x01050000;

        public static Resources System { get; } = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>The id of a system resource; 0 when the device has none by that name.</summary>
        public int GetIdentifier(string name, string defType, string defPackage) =>
            name == "status_bar_height" && defType == "dimen" && defPackage == "android" ? StatusBarHeightId : 0;

        /// <summary>The status bar is 24dp high.</summary>
        public int GetDimensionPixelSize(int id)
        {
            if (id != StatusBarHeightId)
                throw new Resources.NotFoundException($"Resource ID #0x{id:x}");
            // The cast truncates, while Android rounds and gives at least one pixel for a nonzero
            // size; at density 3 both give 72.
            return (int)(24 * DisplayMetrics.Density);
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    /// <summary>The app's assets; the app ships none.</summary>
    public class AssetManager : Java.Lang.Object
    {
        internal static AssetManager Device { get; } = new AssetManager();

        internal Stream Open(string fileName) => throw new FileNotFoundException(fileName);
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
        UiMode = 0x200,
        ScreenLayout = 0x100,
        SmallestScreenSize = 0x800
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 3f;

        public float ScaledDensity { get; set; } = 3f;

        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 2340;
    }
}

namespace Android
{
    /// <summary>Android's own resource ids.</summary>
    public static class Resource
    {
        public static class Color
        {
            public const int Transparent = 0x0106000d;
        }
    }
}
