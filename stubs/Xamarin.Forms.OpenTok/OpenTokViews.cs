// Stand-in for Xamarin.Forms.OpenTok's views: where the own camera (publisher) and the other side
// (subscriber) of the video call are shown, as plain Forms views.
namespace Xamarin.Forms.OpenTok
{
    public sealed class OpenTokPublisherView : View
    {
    }

    public sealed class OpenTokSubscriberView : View
    {
    }
}
