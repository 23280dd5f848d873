// The host's part, as a phone head does it: starts App on the stand-in phone, shows its pages and
// alerts, and takes the phone user's actions as typed lines (offline, online, retry, open URL, back).
// Arguments: offline starts the phone with no network; any other is the probe address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Renritor;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

foreach (var arg in args)
{
    if (arg == "offline")
    {
        Connectivity.NetworkAccess = NetworkAccess.None;
    }
    else
    {
        App.ProbeUrl = arg;
    }
}

FormsPlatform.Forms.Init();
var history = new List<string>();
var app = new App();
MessagingCenter.Subscribe<Page, AlertArguments>(app, "Xamarin.SendAlert", (page, alert) =>
{
    Console.WriteLine($"alert: {alert.Title} / {alert.Message} / {alert.Cancel}");
    alert.SetResult(false);
});
Show();
app.PropertyChanged += (s, e) =>
{
    if (e.PropertyName == nameof(Application.MainPage))
    {
        Show();
    }
};
app.SendStart();

// The next action waits until the app has done what the last one began (a probe, a retry).
string line;
while (WaitForIdle() && (line = Console.ReadLine()) != null)
{
    var page = (ContentPage)app.MainPage;
    var web = page.Content as WebView;
    if (line == "offline" || line == "online")
    {
        Connectivity.NetworkAccess = line == "online" ? NetworkAccess.Internet : NetworkAccess.None;
    }
    else if (line == "retry")
    {
        (page.Content as Layout<View>)?.Children.OfType<Button>().First().SendClicked();
    }
    else if (line.StartsWith("open ") && web != null)
    {
        var url = line.Substring(5);
        var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
        ((IWebViewController)web).SendNavigating(navigating);
        if (navigating.Cancel)
        {
            Console.WriteLine("launcher: " + Launcher.Opened.Last());
        }
        else
        {
            history.Add(url);
            ((IWebViewController)web).CanGoBack = true;
            Console.WriteLine("web view: " + url);
        }
    }
    else if (line == "back" && !page.SendBackButtonPressed())
    {
        Console.WriteLine("closed");
        return;
    }
}

bool WaitForIdle()
{
    while (!FormsPlatform.MainThread.Idle)
    {
        Thread.Sleep(10);
    }
    return true;
}

// Shows the app's page as a platform does; a new MainPage's web view starts at its Source.
void Show()
{
    var page = app.MainPage;
    page.IsPlatformEnabled = true;
    Console.WriteLine(page.GetType().Name);
    if (page is ContentPage { Content: WebView web })
    {
        history.Clear();
        history.Add(((UrlWebViewSource)web.Source).Url);
        web.GoBackRequested += (s, e) =>
        {
            history.RemoveAt(history.Count - 1);
            ((IWebViewController)web).CanGoBack = history.Count > 1;
            Console.WriteLine("web view: " + history.Last());
        };
    }
}
