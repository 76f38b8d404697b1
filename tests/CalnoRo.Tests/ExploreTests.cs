using System.Linq;
using System.Threading.Tasks;
using CalnoRo.Helpers;
using CalnoRo.Models;
using CalnoRo.ViewModels;
using CalnoRo.Views;
using CalnoRo.Views.Templates;
using CarouselView.FormsPlugin.Abstractions;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace CalnoRo.Tests
{
    /// <summary>J7–J10: Explore, the destination and post carousels, and Favourites.</summary>
    public class ExploreTests : AppTest
    {
        /// <summary>
        /// Joins the shown post titles with " | " so that a whole list compares as one string. It
        /// gives null rather than an empty string while no items are shown.
        /// </summary>
        string Posts() => Items()?.Length > 0 ? string.Join(" | ", Items().Cast<SearchModel>().Select(p => p.title)) : null;

        CarouselViewControl Carousel => Named<CarouselViewControl>("carousel");

        SingleContentScreenPage OpenDestination(int index)
        {
            StartSignedIn();
            // Indexes 0, 1 and 2 are Lakeshore, Old Fort and Riverside, the order that
            // Page1ViewModelLoadsTheDestinations checks, so OpenDestination(1) opens Old Fort.
            Phone.WaitFor(() => Items()?.Length == 3);
            Phone.Select(index);
            return WaitForPage<SingleContentScreenPage>();
        }

        SingleDestinationDetailPage1 OpenPost(int destination, int post)
        {
            OpenDestination(destination);
            Phone.WaitFor(() => Items()?.Length == 4);
            Phone.Select(post);
            return WaitForPage<SingleDestinationDetailPage1>();
        }

        [Fact]
        public void ExploreListReloadsOnPullToRefreshAndTabsShowOnePane()
        {
            StartSignedIn();
            Phone.WaitFor(() => Items()?.Length == 3);

            // SendRefreshing triggers pull-to-refresh as a pulled list would. The wait needs both
            // the three items back and IsRefreshing cleared.
            Phone.Do(() => ((IListViewController)Phone.List).SendRefreshing());

            Phone.WaitFor(() => Items()?.Length == 3 && !Phone.List.IsRefreshing);
            Phone.Tap("Favorites");
            Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "You have not added favorites yet."));
            // Only one pane shows at a time, so the Explore header must be absent on Favorites,
            // and the Favourites header must be absent on Profile.
            Assert.Null(Phone.Find<Label>(l => l.Text == "Find your next RunCation"));
            Phone.Tap("Profile");
            Assert.NotNull(Phone.Find<Label>(l => l.Text == "Logout"));
            Assert.Null(Phone.Find<Label>(l => l.Text == "Favourites"));
            Phone.Tap("Explore");
            Assert.Equal(3, Items().Length);
        }

        [Fact]
        public void ExploreListComesFromTheCacheWhenOneIsSaved()
        {
            // A cached list of one destination is saved before start. The list must show only that
            // destination, so the cache is used instead of the backend's three destinations.
            Preferences.Set(AppConstants.ExploreDataLoad, JsonConvert.SerializeObject(new[] { new DestinationModel { id = 9, title = "Cached" } }));

            StartSignedIn();

            Assert.Equal("Cached", Phone.WaitFor(() => (Items()?.FirstOrDefault() as DestinationModel)?.title));
            Assert.Single(Items());
        }

        [Fact]
        public void ExploreRowTappedOfflineAlertsAndStays()
        {
            StartSignedIn();
            Phone.WaitFor(() => Items()?.Length == 3);
            CrossConnectivity.Current.IsConnected = false;

            Phone.Select(0);

            WaitForPrinted("ALERT  " + AppConstants.InternetCheckMessage);
            Assert.IsType<NewDashboard>(Phone.Current);
        }

        [Fact]
        public void Page1ViewModelLoadsTheDestinations()
        {
            Task<ObservableRangeCollection<DestinationModel>> load = null;

            Phone.Do(() => load = new Page1ViewModel().GetDestinationsListAsync());

            Assert.Equal(new[] { "Lakeshore", "Old Fort", "Riverside" }, Phone.WaitFor(() => load.IsCompleted ? load.Result : null).Select(d => d.title));
        }

        [Fact]
        public void DestinationCarouselShowsTheTappedDestinationAndSwipes()
        {
            OpenDestination(1);

            // The carousel opens at the tapped index, and Old Fort's posts come first in the list.
            // Moving to position 2 must switch to Riverside's posts.
            Assert.Equal(1, Carousel.Position);
            Assert.StartsWith("Old Fort Morning Run | History of Old Fort", Phone.WaitFor(Posts));
            Phone.Do(() => Carousel.Position = 2);
            Phone.WaitFor(() => Posts()?.StartsWith("Riverside Morning Run"));
        }

        [Fact]
        public void DestinationCarouselTogglesFavouriteSharesBooksAndShowsTheAd()
        {
            OpenDestination(1);
            Phone.WaitFor(() => Items()?.Length == 4);

            // Each tap goes to add_favorites or delete_favorites on the backend, and TapFavourite
            // waits for the button text to flip, so the pair of taps ends where it started.
            TapFavourite("Favorite", "Favorited");
            TapFavourite("Favorited", "Favorite");
            Phone.Tap("Share");
            WaitForPrinted("SHARE M.P RunCation: Old Fort");
            Phone.Tap("Book");
            Assert.Equal("Book travel to Old Fort", WebPageTitle());
            WaitForPrinted("WEB https://booking.example/old-fort");
            Phone.Tap("Back.png");
            Phone.Tap("ads_banner.png");
            Assert.Equal("Promotion", WebPageTitle());
            WaitForPrinted("WEB https://ads.example/old-fort-festival");
        }

        [Fact]
        public void PostCarouselShowsOneCardAPostWithItsTypeRows()
        {
            // OpenPost(1, 2) opens the third of Old Fort's four posts. The carousel holds those
            // four posts, with that one current.
            OpenPost(1, 2);

            Assert.Equal(4, Carousel.ItemsSource.Cast<object>().Count());
            Assert.Equal(2, Carousel.Position);
            Assert.NotNull(Phone.Find<Label>(l => l.Text == "Treasure hunt"));
            Assert.NotNull(Phone.Find<Label>(l => l.Text == "About treasure hunt"));
            Phone.Tap("Explore");
            WaitForPage<WebviewGamifyi>();
            // The game URL carries the signed-in email and name. The EVENT line shows that the
            // click was logged with its label and base URL.
            WaitForPrinted("WEB https://game.example/hunt/p1/t1/ann@example.com/u1/Ann/2/h2");
            Assert.Contains("EVENT Explore/Play Clicked: [Play, https://game.example/hunt]", Phone.Printed);
            Phone.Tap("Back.png");
            // Positions 3 and 1 are other posts of the same destination, whose See and Read
            // buttons open their own web pages.
            Phone.Do(() => Carousel.Position = 3);
            Phone.Tap("See");
            WaitForPrinted("WEB https://view.example/old-fort");
            Phone.Tap("Back.png");
            Phone.Do(() => Carousel.Position = 1);
            Phone.Tap("Read");
            WaitForPrinted("WEB https://read.example/old-fort");
            Phone.Tap("Back.png");
            Phone.Tap("ads_banner.png");
            WaitForPrinted("WEB https://ads.example/fort-guide");
        }

        [Fact]
        public void PostCarouselTogglesFavouriteSharesAndBooks()
        {
            OpenPost(1, 0);
            Phone.WaitFor(() => Favourite == "Favorite");

            // The favourite state follows the card shown: post 0 becomes Favorited, post 1 still
            // reads Favorite, and going back to post 0 shows Favorited again.
            TapFavourite("Favorite", "Favorited");
            Phone.Do(() => Carousel.Position = 1);
            Phone.WaitFor(() => Favourite == "Favorite");
            Phone.Do(() => Carousel.Position = 0);
            Phone.WaitFor(() => Favourite == "Favorited");
            Phone.Tap("Share");
            WaitForPrinted("SHARE M.P RunCation: Old Fort Morning Run");
            Phone.Tap("Book");
            Assert.Equal("Book travel to Old Fort", WebPageTitle());
        }

        [Fact]
        public void FavouritesAddedInTheCarouselsShowWithTheirCountAndOpen()
        {
            OpenPost(1, 0);
            TapFavourite("Favorite", "Favorited");
            Phone.Tap("Back.png");
            WaitForPage<SingleContentScreenPage>();
            TapFavourite("Favorite", "Favorited");
            Phone.Tap("Back.png");
            WaitForPage<NewDashboard>();

            Phone.Tap("Favorites");

            Phone.WaitFor(() => Phone.Find<Label>(l => l.Text == "2"));
            var favourites = Phone.WaitFor(() => Items()?.Cast<Favourite>().ToArray());
            // The backend returns favourites in the order they were added and answers an id that
            // matches no destination as a post, so the list reads Post, then Destination.
            Assert.Equal(new[] { "Post", "Destination" }, favourites.Select(f => f.fav_type));
            // Row 1 opens the destination page titled Old Fort. Row 0 opens the post detail, where
            // the favourite must still show Favorited.
            Phone.Select(1);
            Assert.Equal("Old Fort", WaitForPage<SingleDestinationsPage>().FindByName<Label>("titleContent").Text);
            Phone.Tap("Back.png");
            Phone.Select(0);
            WaitForPage<SingleDestinationDetailPage>();
            Phone.WaitFor(() => Favourite == "Favorited");
        }

        [Fact]
        public void FavouritesVMLoadsTheSameList()
        {
            OpenDestination(0);
            Phone.WaitFor(() => Items()?.Length == 4);
            TapFavourite("Favorite", "Favorited");
            // The view model is used directly after Lakeshore was favourited on the carousel. The
            // backend list it loads therefore holds that one destination, named by its title.
            var vm = new FavouritesVM();
            Task<bool> load = null;

            Phone.Do(() => load = vm.GetFavourites());

            Phone.WaitFor(() => load.IsCompleted);
            Assert.Equal("Lakeshore", vm.Favourites.Single().name);
            // With the backend lost, the reload must report false and keep the earlier list rather
            // than clear it.
            LoseTheBackend();
            Phone.Do(() => load = vm.GetFavourites());
            Phone.WaitFor(() => load.IsCompleted);
            Assert.False(load.Result);
            Assert.Equal("Lakeshore", vm.Favourites.Single().name);
        }
    }
}
