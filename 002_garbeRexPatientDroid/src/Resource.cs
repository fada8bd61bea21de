namespace garbeRex.Patient.Droid
{
    /// <summary>
    /// The ids of the app's Android resources (drawables, launcher icon).
    /// </summary>
    public partial class Resource
    {
        public static class Drawable
        {
            public const int app_icon_white = 0x7f020000;
            public const int ic_call_white_24dp = 0x7f020001;
            public const int ic_call_end_white_24dp = 0x7f020002;
        }

        public static class Mipmap
        {
            public const int ic_launcher = 0x7f030000;
        }
    }
}
