using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Renritor
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
            // Only tel: links and WhatsApp send links leave the web view. Every other URL,
            // including other WhatsApp URLs, loads inside it.
            myWebView.Navigating += (s, e) =>
            {
                if (e.Url.StartsWith("tel:"))
                {
                    e.Cancel = true; // Cancel loading inside WebView
                    // Cancel is set before the launch, so the web view never tries to load the
                    // scheme itself.
                    Launcher.OpenAsync(e.Url); // Open the link in the phone's default Dialer app
                }
                if (e.Url.StartsWith("https://api.whatsapp.com/send?phone="))
                {
                    e.Cancel = true; // Cancel loading inside WebView
                    Launcher.OpenAsync(e.Url); // Open the link outside the app
                }
            };
            // الاشتراك في تغييرات حالة الاتصال
            Connectivity.ConnectivityChanged += (s, e) =>
            {
                if (e.NetworkAccess != NetworkAccess.Internet)
                {
                    // The event may arrive off the UI thread, and MainPage must be replaced on the
                    // main thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        Application.Current.MainPage = new NoInternet();
                    });
                }
                else if (!(Application.Current.MainPage is MainPage))
                {
                    // The OS reports internet again, so probe a real server before rebuilding the
                    // page. A MainPage already shown stays, so another connection (Wi-Fi to mobile
                    // data) keeps the web view where the user is.
                    CheckRealInternetConnection();
                }
            };
        }
        /// <summary>
        /// On success a new MainPage replaces this one, so the web view reloads from its start URL.
        /// </summary>
        private async void CheckRealInternetConnection()
        {
            var isConnected = await HasInternetAccess();
            if (isConnected)
            {
                Application.Current.MainPage = new MainPage();
            }
            else
            {
                Application.Current.MainPage = new NoConnecation();
            }
        }

        /// <summary>
        /// This is the same 5-second probe as in App. A thrown error or a non-success status means
        /// no access.
        /// </summary>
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
        /// <summary>
        /// The back button first steps back through web history. Default handling runs only when
        /// there is no history left.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (myWebView.CanGoBack)
            {
                myWebView.GoBack();
                return true; // Prevents closing the app
            }
            return base.OnBackButtonPressed(); // Default back behavior (closes app)
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {

        }
    }
}
