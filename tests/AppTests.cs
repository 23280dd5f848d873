/*
 * Drives App through its start, network, link, back and retry paths against a local HttpListener
 * probe whose answer code comes from the static status field. Each test calls Start, which
 * reinstalls the platform, sets the network and probe address, creates a fresh App and sends
 * Start. WaitFor then blocks until MainThread counts no running async operation and checks which
 * page the App settled on. The static constructor's MessagingCenter subscription records each
 * alert in the alert field and answers it, so alerts never wait on a user.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Renritor;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

/// <summary>
/// The app on the stand-in phone, joined as example/ joins it, with a probe server on 127.0.0.1.
/// The tests share static state (the network, every MainPage's subscription), so they stay in one class.
/// </summary>
public class AppTests
{
    private static readonly string Answering = "http://127.0.0.1:" + FreePort() + "/";
    /// <summary>
    /// Only Answering gets a listener; nothing in these tests listens on this port, so a probe sent
    /// here gets no HTTP answer.
    /// </summary>
    private static readonly string Unreachable = "http://127.0.0.1:" + FreePort() + "/";
    private static readonly object alerts = new object();
    /// <summary>
    /// The status code the probe server returns; a change takes effect on the next request, so
    /// tests set it between steps to pick 200 or 500.
    /// </summary>
    private static int status;
    /// <summary>
    /// The last alert raised; a test nulls it before a step to see what that step raised.
    /// </summary>
    private static AlertArguments alert;
    private App app;

    static AppTests()
    {
        var probe = new HttpListener();
        probe.Prefixes.Add(Answering);
        probe.Start();
        // Serves one request at a time, forever, closing each response with no body once the
        // current status is set.
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await probe.GetContextAsync();
                context.Response.StatusCode = status;
                context.Response.Close();
            }
        });
        MessagingCenter.Subscribe<Page, AlertArguments>(alerts, "Xamarin.SendAlert", (page, args) =>
        {
            alert = args;
            // Completing the alert with false lets the code awaiting it carry on.
            args.SetResult(false);
        });
    }

    private static int FreePort()
    {
        // Port 0 lets the system choose a free loopback port, which is read back and released for
        // the HttpListener or left unused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Sets the phone and the probe, creates App and sends Start; returns the constructor's page.
    /// </summary>
    private Page Start(NetworkAccess access, int answer, string probeUrl = null)
    {
        // Running Init again makes the test thread's synchronization context a new MainThread
        // before App is built.
        FormsPlatform.Forms.Init();
        Connectivity.NetworkAccess = access;
        status = answer;
        App.ProbeUrl = probeUrl ?? Answering;
        WaitForIdle(); // a probe that the old MainPages began would land on the new App
        app = new App();
        var first = app.MainPage;
        // Marks each page the App switches to as platform-enabled, as example's Show does.
        app.PropertyChanged += (s, e) => app.MainPage.IsPlatformEnabled = true;
        app.SendStart();
        return first;
    }

    private static void WaitForIdle()
    {
        // At most 500 waits of 20 ms, about ten seconds, before the assert fails.
        for (var i = 0; i < 500 && !FormsPlatform.MainThread.Idle; i++)
        {
            Thread.Sleep(20);
        }
        Assert.True(FormsPlatform.MainThread.Idle, "the app is still probing");
    }

    /// <summary>
    /// Waits, within a bound, until every probe is done, then expects a T other than the given page.
    /// </summary>
    private T WaitFor<T>(Page other) where T : Page
    {
        WaitForIdle();
        Assert.IsType<T>(app.MainPage);
        Assert.NotSame(other, app.MainPage);
        return (T)app.MainPage;
    }

    /// <summary>
    /// Single throws unless the page holds exactly one Button.
    /// </summary>
    private static void Tap(Page page) => ((StackLayout)((ContentPage)page).Content).Children.OfType<Button>().Single().SendClicked();

    private static bool Navigate(WebView web, string url)
    {
        var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
        ((IWebViewController)web).SendNavigating(args);
        // Cancel set means the web view refused the link, which these tests pair with
        // Launcher.Opened.
        return args.Cancel;
    }

    [Fact]
    public void StartShowsMainPageThenAFreshOneWhenTheProbeAnswers()
    {
        var first = Start(NetworkAccess.Internet, 200);
        Assert.IsType<MainPage>(first);
        WaitFor<MainPage>(first);
    }

    [Fact]
    public void StartWithoutInternetOrProbeShowsTheOfflineScreens()
    {
        Start(NetworkAccess.None, 200);
        Assert.IsType<NoInternet>(app.MainPage);
        // Restarts twice in one test: a probe answering 500 and a probe with no listener both end
        // on NoConnecation.
        WaitFor<NoConnecation>(Start(NetworkAccess.Internet, 500));
        WaitFor<NoConnecation>(Start(NetworkAccess.Internet, 200, Unreachable));
    }

    [Fact]
    public void PortalLinksToTheDialerAndWhatsAppLeaveTheWebView()
    {
        var web = (WebView)((ContentPage)Start(NetworkAccess.Internet, 200)).Content;
        Launcher.Opened.Clear();
        // tel: links and WhatsApp send links are cancelled and handed to Launcher; other WhatsApp
        // and portal links stay in the web view.
        Assert.True(Navigate(web, "tel:0123"));
        Assert.True(Navigate(web, "https://api.whatsapp.com/send?phone=2010"));
        Assert.False(Navigate(web, "https://api.whatsapp.com/message/x"));
        Assert.False(Navigate(web, "https://portal.example/app/x"));
        Assert.Equal(new[] { "tel:0123", "https://api.whatsapp.com/send?phone=2010" }, Launcher.Opened);
    }

    [Fact]
    public void NetworkLostShowsNoInternetAndBackProbes()
    {
        var page = WaitFor<MainPage>(Start(NetworkAccess.Internet, 200));
        Connectivity.NetworkAccess = NetworkAccess.None;
        Assert.IsType<NoInternet>(app.MainPage);
        Connectivity.NetworkAccess = NetworkAccess.Internet;
        page = WaitFor<MainPage>(page);
        Connectivity.NetworkAccess = NetworkAccess.Internet; // another connection: the page stays
        WaitForIdle();
        Assert.Same(page, app.MainPage);
        Connectivity.NetworkAccess = NetworkAccess.None;
        // Setting 500 while offline makes the probe that the reconnect begins fail; null as the
        // other page accepts any NoConnecation.
        status = 500;
        Connectivity.NetworkAccess = NetworkAccess.Internet;
        WaitFor<NoConnecation>(null);
    }

    [Fact]
    public void BackStepsThroughTheWebHistoryThenLeavesItToDefault()
    {
        var page = Start(NetworkAccess.Internet, 200);
        var web = (WebView)((ContentPage)page).Content;
        var steps = 0;
        web.GoBackRequested += (s, e) => steps++;
        ((IWebViewController)web).CanGoBack = true;
        Assert.True(page.SendBackButtonPressed());
        ((IWebViewController)web).CanGoBack = false;
        Assert.False(page.SendBackButtonPressed());
        Assert.Equal(1, steps);
    }

    [Fact]
    public void RetryOnNoConnecationProbesAgain()
    {
        var page = WaitFor<NoConnecation>(Start(NetworkAccess.Internet, 500));
        Tap(page);
        page = WaitFor<NoConnecation>(page);
        status = 200;
        Tap(page);
        WaitFor<MainPage>(page);
    }

    [Fact]
    public void RetryOnNoInternetShowsMainPageWithoutProbing()
    {
        Start(NetworkAccess.None, 500);
        var page = app.MainPage;
        Connectivity.NetworkAccess = NetworkAccess.Internet;
        Tap(page);
        // Checked right after the tap, with no wait, so the switch to MainPage happens within the
        // tap.
        Assert.IsType<MainPage>(app.MainPage);
    }

    [Fact]
    public void RetriesWithThePhoneOffline()
    {
        Page page = WaitFor<NoConnecation>(Start(NetworkAccess.Internet, 500));
        Connectivity.NetworkAccess = NetworkAccess.None;
        var shown = app.MainPage; // the NoInternet that the MainPages' handlers set
        // Retry while offline replaces the NoInternet the handlers set with another; tapping that
        // one keeps it and raises the alert checked below.
        Tap(page);
        page = app.MainPage;
        Assert.IsType<NoInternet>(page);
        Assert.NotSame(shown, page);
        alert = null;
        Tap(page);
        Assert.Same(page, app.MainPage);
        Assert.Equal(("تنبيه", "لا يزال الاتصال غير متاح", "موافق"), (alert.Title, alert.Message, alert.Cancel));
    }
}
