/*
 * Picks the app's first page from the network state. The constructor shows a MainPage at once.
 * OnStart then replaces it with NoInternet when the OS reports anything other than full internet
 * access. Otherwise it probes ProbeUrl over HTTP and installs a fresh MainPage on success or
 * NoConnecation on failure.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System;
using System.Threading.Tasks;

namespace Renritor
{
    public partial class App : Application
    {
        /// <summary>
        /// The address that the probe GETs in App, MainPage and NoConnecation.
        /// </summary>
        public static string ProbeUrl { get; set; } = "https://www.google.com";

        public App()
        {
            InitializeComponent();

            MainPage = new MainPage();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // التحقق من الاتصال
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                MainPage = new NoInternet();
            }
            else
            {
                CheckRealInternetConnection();
            }
        }

        /// <summary>
        /// This method is async void, so OnStart returns before the probe ends, and the
        /// constructor's MainPage stays visible until the result replaces it.
        /// </summary>
        private async void CheckRealInternetConnection()
        {
            var isConnected = await HasInternetAccess();
            if (isConnected)
            {
                MainPage = new MainPage();
            }
            else
            {
                MainPage = new NoConnecation();
            }
        }

        private async Task<bool> HasInternetAccess()
        {
            try
            {
                using (var client = new System.Net.Http.HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5); // مهلة قصيرة
                    var response = await client.GetAsync(App.ProbeUrl); // يمكن تغيير الرابط لو عايز
                    // Only a 2xx status counts as connected; a 404, the 5-second timeout or any
                    // thrown exception gives false.
                    return response.IsSuccessStatusCode;
                }
            }
            catch
            {
                return false;
            }
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
