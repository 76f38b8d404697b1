using System;
using System.IO;
using System.Linq;
using CalnoRo.Helpers;
using Host;
using Microsoft.AspNetCore.Builder;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

// Xamarin.Forms keeps one application, one messaging centre and one main thread per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalnoRo.Tests
{
    /// <summary>
    /// Each test gets a fresh backend stand-in on a free loopback port, empty preferences, a
    /// connected network and a device stand-in pointed at that backend.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly WebApplication Server;
        protected readonly Phone Phone;

        protected AppTest()
        {
            Environment.SetEnvironmentVariable("CALNORO_PREFERENCES", Path.Combine(Path.GetTempPath(), "calnoro-tests.json"));
            Preferences.Clear();
            CrossConnectivity.Current.IsConnected = true;
            Server = Backend.Create(new[] { "--urls", "http://127.0.0.1:0" });
            Server.StartAsync().GetAwaiter().GetResult();
            Phone = new Phone(Server.Urls.First());
        }

        public void Dispose()
        {
            Phone.Dispose();
            Server.StopAsync().GetAwaiter().GetResult();
        }

        /// <summary>Starts the app signed in, as after a saved login.</summary>
        protected void StartSignedIn(string email = "ann@example.com", string name = "Ann")
        {
            Preferences.Set(AppConstants.KEY_EMAIL, email);
            Preferences.Set(AppConstants.KEY_USERNAME, name);
            Phone.Start();
        }

        /// <summary>Adds a favourite on the backend, or deletes it, as an earlier session on another phone would.</summary>
        protected void Favour(long id, string email = "ann@example.com", bool add = true)
        {
            using var client = new System.Net.Http.HttpClient();
            client.GetAsync($"{Server.Urls.First()}/admin/api/city/{(add ? "add" : "delete")}_favorites/?user_email={System.Uri.EscapeDataString(email)}&post_id={id}&favorite_status=1").Result.EnsureSuccessStatusCode();
        }

        /// <summary>Points the app at a port where no backend listens.</summary>
        protected static void LoseTheBackend() => AppConstants.ServerUrl = "http://127.0.0.1:9";

        /// <summary>The favourite button's state on the page shown.</summary>
        protected string Favourite => Named<CalnoRo.Views.Templates.SingleDestinationItem>("favImg").DestintaionItemText;

        /// <summary>Taps the favourite button showing shown, and waits until it shows becomes.</summary>
        protected void TapFavourite(string shown, string becomes)
        {
            Phone.Tap(shown);
            Phone.WaitFor(() => Favourite == becomes);
        }

        /// <summary>The title of the web page that opens.</summary>
        protected string WebPageTitle() => WaitForPage<CalnoRo.Views.WebViewPage>().FindByName<Label>("header").Text;

        protected TPage WaitForPage<TPage>() where TPage : Page => Phone.WaitFor(() => Phone.Current as TPage);

        protected void WaitForPrinted(string text) => Phone.WaitFor(() => Phone.Printed.Contains(text));

        /// <summary>The items of the first visible list, once there is one.</summary>
        protected object[] Items() => Phone.List?.ItemsSource?.Cast<object>().ToArray();

        protected T Named<T>(string name) where T : Element => Phone.Current.FindByName<T>(name);
    }
}
