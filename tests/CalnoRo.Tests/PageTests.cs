/*
 * Drives the app's screens through the shared test harness and checks what the destination page,
 * the post page, the web and game pages and Search show and print. Two helpers reach the pages
 * under test. One marks a destination as favourite before start-up so the Favorites list holds one
 * row to open; the other searches and opens the first result. Each test then taps buttons by their
 * text, waits for pages or printed ALERT, SHARE, WEB and SCRIPT lines, and compares them with the
 * expected data.
 */
using System.Linq;
using CalnoRo.Helpers;
using CalnoRo.Models;
using CalnoRo.Views;
using Xamarin.Forms;
using Xunit;

namespace CalnoRo.Tests
{
    /// <summary>J11–J14: the destination page, the post page, the web and game pages, and Search.</summary>
    public class PageTests : AppTest
    {
        /// <summary>
        /// Favouring before StartSignedIn matters: the Favorites list is expected to hold exactly
        /// this one row, which Select(0) opens.
        /// </summary>
        SingleDestinationsPage OpenFavouriteDestination(long id)
        {
            Favour(id);
            StartSignedIn();
            Phone.Tap("Favorites");
            Phone.WaitFor(() => Items()?.Length == 1);
            Phone.Select(0);
            return WaitForPage<SingleDestinationsPage>();
        }

        /// <summary>
        /// Types into the search bar named sb, submits and opens the first result, so the text must
        /// match at least one post.
        /// </summary>
        SingleDestinationDetailPage Search(string text)
        {
            StartSignedIn();
            Phone.Tap("Search.png");
            WaitForPage<SearchPage>();
            Phone.Type("sb", text);
            Phone.Enter("sb");
            Phone.WaitFor(() => Items()?.Length > 0);
            Phone.Select(0);
            return WaitForPage<SingleDestinationDetailPage>();
        }

        [Fact]
        public void DestinationPageShowsTheDestinationItsPostsAndActions()
        {
            // Destination 2 is expected to be Old Fort with four posts; its second post is a read
            // post, hence the Read button checked at the end.
            OpenFavouriteDestination(2);

            Assert.Equal("Old Fort", Named<Label>("titleContent").Text);
            Assert.Equal("Hill District", Named<Label>("location").Text);
            Assert.StartsWith("A walled fort", Named<Label>("description").Text);
            Assert.Equal("https://media.example/old-fort.jpg", (Named<Image>("headerImage").Source as UriImageSource)?.Uri.ToString());
            Phone.WaitFor(() => Items()?.Length == 4);
            Assert.Contains("POPUP RCLoader", Phone.Printed);
            Assert.Equal("Favorited", Favourite);
            // Tapping the favourite button flips its text from Favorited to Favorite.
            TapFavourite("Favorited", "Favorite");
            Phone.Tap("Share");
            WaitForPrinted("SHARE M.P RunCation: Old Fort");
            Phone.Tap("Book");
            Assert.Equal("Book travel to Old Fort", WebPageTitle());
            // Back.png leaves the booking web page and returns to the destination page before the
            // second post is chosen.
            Phone.Tap("Back.png");
            Phone.Select(1);
            WaitForPage<SingleDestinationDetailPage>();
            Assert.Equal("Read", Named<Button>("typeBtn").Text);
        }

        [Fact]
        public void DestinationPageNoLongerAFavouriteShowsFavorite()
        {
            Favour(2);
            StartSignedIn();
            Phone.Tap("Favorites");
            Phone.WaitFor(() => Items()?.Length == 1);
            // The favourite is removed after the list has loaded but before the row is opened. The
            // page showing Favorite therefore means it reads the favourite state afresh rather
            // than taking it from the list row.
            Favour(2, add: false);

            Phone.Select(0);

            WaitForPage<SingleDestinationsPage>();
            Phone.WaitFor(() => Favourite == "Favorite");
        }

        [Fact]
        public void DestinationPageWithoutBookingLinkAlerts()
        {
            OpenFavouriteDestination(3);

            // The test expects destination 3 to have no booking link, so Book raises only the
            // alert below.
            Phone.Tap("Book");

            WaitForPrinted("ALERT  Booking Url doesnot exists");
        }

        [Fact]
        public void PostPageFromSearchLooksUpFavouriteAndOpensTheGame()
        {
            // Post 203 is favourited before searching, so Favorited on screen shows that the post
            // page looks up its own favourite state when opened from Search.
            Favour(203);

            Search("old fort treasure");

            Assert.Equal("Explore", Named<Button>("typeBtn").Text);
            Assert.Equal("About treasure hunt", Named<Label>("aboutLbl").Text);
            Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "Treasure hunt"));
            Phone.WaitFor(() => Favourite == "Favorited");
            TapFavourite("Favorited", "Favorite");
            Phone.Tap("Share");
            WaitForPrinted("SHARE E.R RunCation: Old Fort Treasure Hunt");
            Phone.Tap("Book");
            Assert.Equal("Book travel to Old Fort", WebPageTitle());
            // Book from a post opens the web page titled for the post's destination and prints the
            // address it loads.
            WaitForPrinted("WEB https://www.booking.com/");
            Phone.Tap("Back.png");
            Phone.Tap("Explore");
            WaitForPage<WebviewGamifyi>();
            // The game link extends the base address logged in the Explore event with further path
            // segments.
            WaitForPrinted("WEB https://game.example/hunt/p1/t1/ann@example.com/u1/Ann/2/h2");
            Assert.Contains("EVENT Explore/Play Clicked: [Play, https://game.example/hunt]", Phone.Printed);
        }

        [Fact]
        public void PostPageWithoutAStoredEmailShowsItsBody()
        {
            // Start alone leaves no stored email, yet the page opened directly is still expected
            // to show its body text.
            Phone.Start();

            Phone.Do(() => Phone.Current.Navigation.PushModalAsync(new SingleDestinationDetailPage(new SingleDestinationModel { id = 101, title = "Lakeshore Morning Run", type = "run" }, "Lakeshore", "Search")));

            Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "About run route"));
        }

        [Fact]
        public void PostPageForAnItemWithoutTypeAlertsAndClosesItself()
        {
            StartSignedIn();
            Phone.Tap("Search.png");
            WaitForPage<SearchPage>();

            // A model with no type leads to an alert carrying the null-reference message, after
            // which the page closes and Search is on top again.
            Phone.Do(() => Phone.Current.Navigation.PushModalAsync(new SingleDestinationDetailPage(new SingleDestinationModel { id = 101, title = "Untyped" }, "Untyped", "Search")));

            WaitForPrinted("ALERT  Object reference not set");
            WaitForPage<SearchPage>();
        }

        [Fact]
        public void PostPageOpenedFromAFavouriteShowsItFavourited()
        {
            // Post 104 is the only favourite, so the single Favorites row opens a post page whose
            // button reads See and loads the view address.
            Favour(104);
            StartSignedIn();
            Phone.Tap("Favorites");
            Phone.WaitFor(() => Items()?.Length == 1);

            Phone.Select(0);

            WaitForPage<SingleDestinationDetailPage>();
            Assert.Equal("Favorited", Favourite);
            Assert.Equal("See", Named<Button>("typeBtn").Text);
            Phone.Tap("See");
            WaitForPrinted("WEB https://view.example/lakeshore");
        }

        [Fact]
        public void RunPageRecordsTheRunAndAllowsLandscape()
        {
            // The two subscriptions record the orientation messages sent with a WebViewPage. The
            // run page is expected to send allow when it opens and prevent when it is left, giving
            // "allow prevent ".
            var messages = "";
            MessagingCenter.Subscribe<WebViewPage>(this, "allowLandScapePortrait", page => messages += "allow ");
            MessagingCenter.Subscribe<WebViewPage>(this, "preventLandScape", page => messages += "prevent ");
            Search("lakeshore morning run");

            Phone.Tap("Run");

            WaitForPrinted("WEB http://www.youtube.com/embed/lakeshorerun?autoplay=1&vq=small");
            Assert.Equal("Lakeshore Morning Run", WebPageTitle());
            Assert.True(Named<WebView>("wv").IsVisible);
            Phone.Back();
            WaitForPage<SingleDestinationDetailPage>();
            Assert.Equal("allow prevent ", messages);
            // Two backs leave the post page and Search so Profile can be tapped, where the
            // finished run must now appear under Completed Runs.
            Phone.Tap("Back.png");
            Phone.Tap("Back.png");
            Phone.Tap("Profile");
            Phone.Tap("Completed Runs");
            WaitForPage<CompletedRunsPage>();
            Assert.Equal("Lakeshore Morning Run", Phone.WaitFor(() => (Items()?.SingleOrDefault() as CompletedRun)?.title));
            // Unsubscribing stops these handlers from running when later tests send the same
            // messages.
            MessagingCenter.Unsubscribe<WebViewPage>(this, "allowLandScapePortrait");
            MessagingCenter.Unsubscribe<WebViewPage>(this, "preventLandScape");
        }

        [Fact]
        public void ReadPageRunsItsHidingScriptsAfterNavigation()
        {
            Search("history of riverside");

            Phone.Tap("Read");

            WaitForPrinted("WEB https://read.example/riverside");
            // After the read page loads, the script that hides the related-posts block is expected
            // to run.
            WaitForPrinted("SCRIPT document.getElementsByClassName('df-related-post')[0].style.display = 'none';");
            Assert.True(Named<WebView>("wv").IsVisible);
        }

        [Fact]
        public void SearchNeedsThreeCharactersAndShowsResultsWithTheirLabels()
        {
            StartSignedIn();
            Phone.Tap("Search.png");
            WaitForPage<SearchPage>();

            // Two characters are refused with an alert, and the empty-result label stays.
            Phone.Type("sb", "ol");
            Phone.Enter("sb");
            WaitForPrinted("ALERT  Please enter minimum 3 characters for results!");
            Assert.NotNull(Phone.Find<Label>(l => l.Text == "No results found."));
            // Upper-case text still finds the four Old Fort posts, so matching ignores case; the
            // first result carries run-style labels, route plus playback time with a dot.
            Phone.Type("sb", "OLD FORT");
            Phone.Enter("sb");

            var results = Phone.WaitFor(() => Items()?.Cast<SearchModel>().ToArray());
            Assert.Equal(4, results.Length);
            Assert.Equal(("Loop", "30 min", true), (results[0].Distance, results[0].Time, results[0].IsDotVisible));
            Assert.Equal("Old Fort", results[0].destination_title);
            // A query with no match shows the empty-result label and leaves no list on screen.
            Phone.Type("sb", "nowhere at all");
            Phone.Enter("sb");
            Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "No results found."));
            Assert.Null(Phone.List);
        }
    }
}
