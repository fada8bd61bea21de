// Stand-in for Android.Database and Android.Provider: cursors over query results, the media
// column names, and the device's settings (animations are off: the device has no screen to draw).
using System.Collections.Generic;

namespace Android.Database
{
    public interface ICursor
    {
        int Count { get; }

        bool MoveToFirst();

        int GetColumnIndex(string columnName);

        string GetString(int columnIndex);

        void Close();
    }

    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] _columns;
        readonly List<object[]> _rows = new List<object[]>();
        int _position = -1;

        public MatrixCursor(string[] columnNames) => _columns = columnNames;

        public int Count => _rows.Count;

        public void AddRow(object[] columnValues) => _rows.Add(columnValues);

        public bool MoveToFirst()
        {
            _position = 0;
            return _rows.Count > 0;
        }

        public int GetColumnIndex(string columnName) => System.Array.IndexOf(_columns, columnName);

        public string GetString(int columnIndex) => _rows[_position][columnIndex]?.ToString();

        public void Close() { }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public static class IMediaColumns
        {
            public const string DisplayName = "_display_name";
            public const string Size = "_size";
        }
    }

    public static class Settings
    {
        public class SettingNotFoundException : Java.Lang.RuntimeException
        {
            public SettingNotFoundException(string message) : base(message) { }
        }

        public static class Global
        {
            public const string AnimatorDurationScale = "animator_duration_scale";

            static readonly Dictionary<string, float> _values = new Dictionary<string, float>
            {
                { AnimatorDurationScale, 0f }
            };

            /// <summary>
            /// The resolver is ignored and the animator duration scale is fixed at 0 here; Android
            /// reads the device's current setting.
            /// </summary>
            public static float GetFloat(Android.Content.ContentResolver cr, string name, float def) =>
                _values.TryGetValue(name, out var value) ? value : def;
        }
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4
    }

    public static class RingtoneManager
    {
        /// <summary>
        /// Any type but Ringtone gives the notification sound uri in this stub; Android gives the
        /// alarm uri for Alarm.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse(type == RingtoneType.Ringtone ? "content://settings/system/ringtone" : "content://settings/system/notification_sound");
    }
}
