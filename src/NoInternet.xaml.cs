/*
 * Shown when the OS reports no internet access. Retry goes straight to a new MainPage once the OS
 * reports internet again, without the HTTP probe, and otherwise shows an alert and stays on this
 * page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Renritor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoInternet : ContentPage
    {
        public NoInternet()
        {
            InitializeComponent();
        }

        private async void RetryClicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                Application.Current.MainPage = new MainPage();
            }
            else
            {
                // يمكن تعرض رسالة للمستخدم إن الاتصال لسه مش متاح
                await DisplayAlert("تنبيه", "لا يزال الاتصال غير متاح", "موافق");
            }
        }
    }
}
