/*
 * Shown when the OS reports internet but the HTTP probe to App.ProbeUrl fails. Tapping retry
 * checks the OS state first: without internet access it switches to NoInternet. Otherwise it
 * probes again and installs MainPage on success or a new NoConnecation on failure, so each failed
 * retry rebuilds this page.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Renritor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoConnecation : ContentPage
    {
        public NoConnecation()
        {
            InitializeComponent();
        }

        private async void CheckRealInternetConnection()
        {
            var isConnected = await HasInternetAccess();
            if (isConnected)
            {
                Application.Current.MainPage = new MainPage();
            }
            else
            {
                // Even on failure the page is replaced, so the user gets a fresh copy of this page
                // rather than staying on the current one.
                Application.Current.MainPage = new NoConnecation();
            }
        }

        private async Task<bool> HasInternetAccess()
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5); // مهلة قصيرة
                    var response = await client.GetAsync(App.ProbeUrl); // يمكن تغيير الرابط لو عايز
                    return response.IsSuccessStatusCode;
                }
            }
            catch
            {
                return false;
            }
        }
        private async void RetryClicked(object sender, EventArgs e)
        {
            // Checking the OS state first skips the 5-second probe when there is plainly no
            // network.
            if(Connectivity.NetworkAccess == NetworkAccess.Internet)
            { CheckRealInternetConnection(); }
            else {
                Application.Current.MainPage = new NoInternet();
                }
                
        }
    }
}
