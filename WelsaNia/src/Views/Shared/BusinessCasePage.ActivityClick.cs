/*
 * Opens a new BusinessCasePage modally for the Activity bound to a clicked button, then
 * initializes that page with the activity's Id.
 */
using NorbeRio;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelsaNia.Views.Shared
{
    public partial class BusinessCasePage : BaseContentPage
    {
        private void Activity_Click(object sender, EventArgs e)
        {
            // Clicks from other senders, or from buttons not bound to an Activity, do nothing.
            if (sender is WelsaNia.Controls.SPButton button && button.BindingContext is Activity activity)
            {
                Cancel(async () =>
                {
                    BusinessCasePage page = new BusinessCasePage();
                    await App.Current.PushModal(page, true);
                    // Initialization runs only after the modal push has been awaited.
                    await page.Initialize(activity.Id);
                });
            }
        }
    }
}
