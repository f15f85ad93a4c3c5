/*
 * Lists toast kinds, numbered from 1, so the default 0 matches no member.
 */
namespace WelsaNia.Tools
{
    public enum ToastNotificationType
    {
        Success = 1,
        Warning = 2,
        Error = 3,
        Info = 4,
    }
}
