/*
 * Gives bindings and code one access point to the app's nine screen view models. Initialize
 * registers one prebuilt instance of each in the toolkit's default service container and is
 * guarded so it configures only once. The properties then look those instances up on every access.
 * Initialize must run before any property or Cleanup is used, and Cleanup asks each instance to
 * reset without removing it from the container.
 */
namespace WelsaNia.ViewModel
{
    using CommunityToolkit.Mvvm.DependencyInjection;
    using Microsoft.Extensions.DependencyInjection;

    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Created on first access of Current; the locator holds no state of its own, because the
        /// view models live in the container.
        /// </summary>
        static ViewModelLocator _instance;

        public static ViewModelLocator Current
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ViewModelLocator();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Guards against a second ConfigureServices call, which the toolkit's default container
        /// rejects with an exception.
        /// </summary>
        static bool _initialized = false;

        public static void Initialize()
        {
            if (!_initialized)
            {
                // All nine constructors run here, up front, and each type maps to that one
                // instance for the rest of the app's life.
                Ioc.Default.ConfigureServices(
            new ServiceCollection()
                .AddSingleton<NotificationViewModel>(new NotificationViewModel())
                .AddSingleton<NewMessageViewModel>(new NewMessageViewModel())
                .AddSingleton<DashboardViewModel>(new DashboardViewModel())
                .AddSingleton<DocumentsContentViewModel>(new DocumentsContentViewModel())
                .AddSingleton<MessagesContentViewModel>(new MessagesContentViewModel())
                .AddSingleton<DocumentTransferContentViewModel>(new DocumentTransferContentViewModel())
                .AddSingleton<ServicesContentViewModel>(new ServicesContentViewModel())
                .AddSingleton<ContactContentViewModel>(new ContactContentViewModel())
                .AddSingleton<SettingsContentViewModel>(new SettingsContentViewModel())
                .BuildServiceProvider());
                // Set only after configuration succeeds, so a throwing constructor leaves the
                // locator uninitialized and a later call can try again.
                _initialized = true;
            }

        }

        /// <summary>
        /// The same instances stay registered afterwards, so the properties return the cleaned-up
        /// objects, not new ones.
        /// </summary>
        public static void Cleanup()
        {
            Current.Notification.CleanUp();
            Current.NewMessage.CleanUp();
            Current.DashboardView.CleanUp();
            Current.DocumentsContent.CleanUp();
            Current.MessagesContent.CleanUp();
            Current.DocumentTransferContent.CleanUp();
            Current.ServicesContent.CleanUp();
            Current.ContactContent.CleanUp();
            Current.SettingsContent.CleanUp();
        }

        /// <summary>
        /// Each of these properties looks its view model up in the container on every access;
        /// before Initialize has run, the lookup throws instead of returning null.
        /// </summary>
        public NotificationViewModel Notification
        {
            get
            {
                return Ioc.Default.GetService<NotificationViewModel>();
            }
        }

        public NewMessageViewModel NewMessage
        {
            get
            {
                return Ioc.Default.GetService<NewMessageViewModel>();
            }
        }

        public DashboardViewModel DashboardView
        {
            get
            {
                return Ioc.Default.GetService<DashboardViewModel>();
            }
        }

        public DocumentsContentViewModel DocumentsContent
        {
            get
            {
                return Ioc.Default.GetService<DocumentsContentViewModel>();
            }
        }

        public MessagesContentViewModel MessagesContent
        {
            get
            {
                return Ioc.Default.GetService<MessagesContentViewModel>();
            }
        }

        public DocumentTransferContentViewModel DocumentTransferContent
        {
            get
            {
                return Ioc.Default.GetService<DocumentTransferContentViewModel>();
            }
        }

        public ServicesContentViewModel ServicesContent
        {
            get
            {
                return Ioc.Default.GetService<ServicesContentViewModel>();
            }
        }

        public ContactContentViewModel ContactContent
        {
            get
            {
                return Ioc.Default.GetService<ContactContentViewModel>();
            }
        }

        public SettingsContentViewModel SettingsContent
        {
            get
            {
                return Ioc.Default.GetService<SettingsContentViewModel>();
            }
        }
    }
}
