// Stand-in for Android.Resource (Mono.Android): the framework's own resource ids that 003 names
// (the theme attribute selectableItemBackground, the content view id) and the framework drawable
// the stand-in theme resolves that attribute to.
namespace Android
{
    public sealed class Resource
    {
        Resource()
        {
        }

        public sealed class Attribute
        {
            public const int SelectableItemBackground = 0x0101001a;

            Attribute()
            {
            }
        }

        public sealed class Drawable
        {
            public const int ItemBackground = 0x01080001;

            Drawable()
            {
            }
        }

        public sealed class Id
        {
            public const int Content = 0x01020001;

            Id()
            {
            }
        }
    }
}
