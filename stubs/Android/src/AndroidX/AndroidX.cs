// Stand-in for AndroidX (Xamarin.AndroidX.AppCompat, Xamarin.AndroidX.Core): AppCompatActivity and
// NotificationCompat.Builder with BigTextStyle, which builds an Android.App.Notification.
using Android.App;
using Android.Content;

namespace AndroidX.AppCompat.App
{
    /// <summary>
    /// An empty subclass that adds nothing to Activity here, whereas the library's
    /// AppCompatActivity adds the support action bar and compatibility theming.
    /// </summary>
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            internal string Text { get; private set; }

            public BigTextStyle BigText(string cs)
            {
                Text = cs;
                return this;
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetStyle(Style style)
            {
                // Only a BigTextStyle's text is kept, and any other style clears BigText, whereas
                // the library applies whatever style it is given.
                notification.BigText = (style as BigTextStyle)?.Text;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetShowWhen(bool show)
            {
                notification.ShowWhen = show;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.SmallIcon = icon;
                return this;
            }

            public Builder SetColor(int argb)
            {
                notification.Color = argb;
                return this;
            }

            public Builder SetChannelId(string channelId)
            {
                notification.ChannelId = channelId;
                return this;
            }

            public Notification Build()
            {
                return new Notification
                {
                    ChannelId = notification.ChannelId,
                    Title = notification.Title,
                    Text = notification.Text,
                    BigText = notification.BigText,
                    SmallIcon = notification.SmallIcon,
                    Color = notification.Color,
                    AutoCancel = notification.AutoCancel,
                    ShowWhen = notification.ShowWhen,
                    ContentIntent = notification.ContentIntent,
                };
            }
        }
    }
}
