// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity (Xamarin.Forms.Platform.Android):
// the activity that hosts a Forms application. LoadApplication hands the app to the device
// stand-in's text screen, which shows it and raises the app's OnStart; each page gets its renderer
// when it first appears, as the platform renders the pages it shows. When the activity stops, the
// app sleeps; when it starts again, the app resumes.
using System;
using AndroidX.AppCompat.App;
using DeviceStandIn;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Xamarin.Forms.Application application;
        bool sleeping;

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }

            if (this.application != null)
            {
                this.application.PageAppearing -= OnPageAppearing;
            }

            this.application = application;
            application.PageAppearing += OnPageAppearing;
            Xamarin.Forms.Application.SetCurrentApplication(application);
            TextScreen.Load(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application != null && sleeping)
            {
                sleeping = false;
                application.SendResume();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (application != null && !sleeping)
            {
                sleeping = true;
                application.SendSleep();
            }
        }

        static void OnPageAppearing(object sender, Page page) => RendererFactory.Create(page);
    }
}
