/*
 * Builds the whole dashboard page in code: a root grid whose middle row holds three full-size
 * panels (explore, favourites, profile) on top of each other, with a thin rule and a three-column
 * tab bar below them. InitializeComponent sets the binding context first, then calls the three
 * panel builders and the tab-bar builder, each of which assigns page fields the rest of the class
 * works with. Only the explore panel starts visible and only its tab starts in the active style,
 * so which panel shows is decided by the IsVisible flags of the overlapping panels. The static
 * Create helpers build repeated pieces such as icons, spinners, separators, menu rows and tabs,
 * and attach the passed handler through a TapGestureRecognizer.
 */
using System;
using Xamarin.Forms;
using FFImageLoading.Forms;
using ImageCircle.Forms.Plugin.Abstractions;
using CalnoRo.ViewModels;
using CalnoRo.Views.Templates;

namespace CalnoRo.Views
{
    public partial class NewDashboard : ContentPage
    {
        // The controls that InitializeComponent builds and the handlers use.
        ListView listView, favLv;
        /// <summary>
        /// content and indicator share one grid cell in the explore body, and loader shares one
        /// with favLv and noFavs; showing one member of a group and hiding the others switches
        /// between list, spinner and empty message.
        /// </summary>
        StackLayout content, indicator, loader, originalContent, ProfilePicFrameID;
        Label loadingTitle, title, noFavs, favourtiesCountLabelID, uName, uEmail;
        ContentView exploreLayoutID, favouritesLayoutID, profileLayoutID;
        Image exploreImageID, favourtiesImageID, profileImageID;
        Label exploreLabelID, favourtiesLabelID, profileLabelID;
        /// <summary>
        /// badgeCount lies over the favourites tab icon and starts hidden; favourtiesCountLabelID
        /// is drawn on top of it and starts with the text "0".
        /// </summary>
        Grid badgeCount;
        /// <summary>
        /// Its width and height are chosen per platform in BuildProfileLayout.
        /// </summary>
        CircleImage ProfilePicIVID;

        /// <summary>
        /// AccentColor marks the active tab label, both spinners, the loading text and the
        /// empty-favourites message; DarkTextColor marks inactive tab labels and the explore
        /// subtitle.
        /// </summary>
        static readonly Color AccentColor = Color.FromHex("#2F80ED");
        static readonly Color DarkTextColor = Color.FromHex("#333333");

        /// <summary>
        /// The binding context is set before any child is built, so the ItemsSource bindings on the
        /// two list views (DestinationsSource and Favourites) resolve against this
        /// NewDashboardViewModel through inherited binding context. Row 1 is star-sized and
        /// receives all three panels; rows 2 and 3 are auto-sized for the rule and the tab bar.
        /// </summary>
        private void InitializeComponent()
        {
            Padding = new Thickness(0);
            BackgroundColor = Color.White;
            BindingContext = new NewDashboardViewModel();

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 2,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            rootGrid.Children.Add(BuildExploreLayout());
            rootGrid.Children.Add(BuildFavouritesLayout());
            rootGrid.Children.Add(BuildProfileLayout());

            var bottomLine = new BoxView
            {
                BackgroundColor = Color.Black,
                HeightRequest = 0.3,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(bottomLine, 2);
            rootGrid.Children.Add(bottomLine);

            rootGrid.Children.Add(BuildTabBar());

            Content = rootGrid;
        }

        /// <summary>
        /// Builds the explore panel: a styled header with brand, search and notification icons,
        /// above a body grid where the destinations list and a loading indicator occupy the same
        /// cell. The list starts hidden and the indicator visible, so the panel opens on a spinner
        /// until content.IsVisible is changed.
        /// </summary>
        private ContentView BuildExploreLayout()
        {
            exploreLayoutID = new ContentView
            {
                Padding = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Row 1 also holds the favourites and profile panels; all three overlap in this cell.
            Grid.SetRow(exploreLayoutID, 1);

            var exploreStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            var header = new ContentView { Padding = new Thickness(7, 7, 7, 0) };
            // The style is looked up by key in the resource dictionaries at runtime and reapplied
            // if that resource changes, so the header's look is defined outside this file.
            header.SetDynamicResource(VisualElement.StyleProperty, "HomeHeaderStyle");

            var headerGrid = new Grid
            {
                Padding = new Thickness(7, 0, 7, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Column 0 takes the remaining width for the brand, while columns 1 and 2 size to the
            // two 35-unit icons, which keeps the icons at the right edge.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var brandStack = new StackLayout
            {
                Padding = new Thickness(0, 8, 0, 0),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            var appIcon = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.Start,
                Source = "RCAppIcon.jpg",
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(appIcon, 0);
            brandStack.Children.Add(appIcon);

            var appName = new Label
            {
                Margin = new Thickness(6, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                Text = "M.P RunCation",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            appName.SetDynamicResource(Label.FontFamilyProperty, "InterUIBold");
            brandStack.Children.Add(appName);
            // brandStack is given no column, so it lands in column 0, the star column.
            headerGrid.Children.Add(brandStack);

            // The icon gets its own tap recognizer wired to Search_Clicked; see CreateHeaderIcon.
            var searchIcon = CreateHeaderIcon("Search.png", Search_Clicked);
            Grid.SetColumn(searchIcon, 1);
            headerGrid.Children.Add(searchIcon);

            var notificationsIcon = CreateHeaderIcon("Notifications.png", Notifications_Clicked);
            Grid.SetColumn(notificationsIcon, 2);
            headerGrid.Children.Add(notificationsIcon);

            header.Content = headerGrid;
            exploreStack.Children.Add(header);

            var bodyGrid = new Grid
            {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Hidden at start; it is the list half of the content/indicator pair that shares
            // bodyGrid's single cell.
            content = new StackLayout
            {
                IsVisible = false,
                Padding = new Thickness(15, 0, 15, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var subtitle = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "Find your next RunCation",
                TextColor = DarkTextColor
            };
            subtitle.SetDynamicResource(Label.FontFamilyProperty, "InterUIMedium");
            content.Children.Add(subtitle);

            // The DataTemplate factory is called for each cell the list creates, and HasUnevenRows
            // lets each cell take its own height.
            listView = new ListView
            {
                HasUnevenRows = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsPullToRefreshEnabled = true,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(CreateDestinationCell)
            };
            listView.ItemSelected += ListView_ItemSelected;
            // ItemsView<Cell>.ItemsSourceProperty is the bindable property behind
            // ListView.ItemsSource; the path resolves against the view model set in
            // InitializeComponent.
            listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "DestinationsSource");
            // IsPullToRefreshEnabled above is what lets this event fire; the list keeps showing
            // its refresh spinner until IsRefreshing is set false or EndRefresh is called.
            listView.Refreshing += PullToRefresh_Pulled;
            content.Children.Add(listView);
            bodyGrid.Children.Add(content);

            // Visible from the start and centred in the same cell as content, so it shows alone
            // while content is hidden.
            indicator = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0)
            };
            indicator.Children.Add(CreateActivityIndicator());

            // This label is kept in the loadingTitle field, while the favourites panel's copy of
            // it is not stored anywhere.
            loadingTitle = CreateLoadingLabel();
            indicator.Children.Add(loadingTitle);
            bodyGrid.Children.Add(indicator);

            exploreStack.Children.Add(bodyGrid);
            exploreLayoutID.Content = exploreStack;
            return exploreLayoutID;
        }

        /// <summary>
        /// Builds the favourites panel, hidden at start: a title bar above a grid cell shared by
        /// the loader, the favourites list and the empty-state label, of which only the loader
        /// starts visible. The two cell templates are handed to FavouritesDataTemplateSelector
        /// through ContentTemplate and DestinationTemplate, and that selector, not a single
        /// template, becomes the list's item template.
        /// </summary>
        private ContentView BuildFavouritesLayout()
        {
            var destinationTemplate = new DataTemplate(CreateFavouriteDestinationCell);
            var contentTemplate = new DataTemplate(CreateFavouriteContentCell);
            var favTemplateSelector = new FavouritesDataTemplateSelector
            {
                ContentTemplate = contentTemplate,
                DestinationTemplate = destinationTemplate
            };

            // The templates and the selector are also registered under keys in the panel's own
            // resources, so elements inside the panel can find them by key; the list itself is
            // given the selector object directly further down.
            var resources = new ResourceDictionary();
            resources.Add("destinationTemplate", destinationTemplate);
            resources.Add("contentTemplate", contentTemplate);
            resources.Add("favTemplateSelector", favTemplateSelector);

            favouritesLayoutID = new ContentView
            {
                Padding = new Thickness(10, 0, 10, 0),
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Resources = resources
            };
            // Same row 1 cell as the explore and profile panels.
            Grid.SetRow(favouritesLayoutID, 1);

            // Root of the panel: the title bar goes in first, then the grid that holds the list
            // states.
            originalContent = new StackLayout { Padding = new Thickness(0, 5, 0, 0) };

            var titleBar = new ContentView
            {
                Padding = new Thickness(0),
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            var titleStack = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                VerticalOptions = LayoutOptions.Center
            };
            title = new Label
            {
                Margin = new Thickness(8, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                Text = "Favourites",
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            title.SetDynamicResource(Label.FontFamilyProperty, "InterUISemiBold");
            titleStack.Children.Add(title);
            titleBar.Content = titleStack;
            originalContent.Children.Add(titleBar);

            var favouritesGrid = new Grid
            {
                Padding = new Thickness(8, 0, 8, 0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // This spinner and label pair starts visible, centred in the favourites grid's single
            // cell above the hidden favLv and noFavs.
            loader = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            loader.Children.Add(CreateActivityIndicator());
            loader.Children.Add(CreateLoadingLabel());
            favouritesGrid.Children.Add(loader);

            // Starts hidden, and its ItemTemplate is the selector built at the top of this method.
            favLv = new ListView
            {
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Footer = "",
                ItemTemplate = favTemplateSelector
            };
            favLv.ItemSelected += FavLv_ItemSelected;
            favLv.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Favourites");
            favouritesGrid.Children.Add(favLv);

            // Empty-state message, hidden at start, sharing the cell with loader and favLv.
            noFavs = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false,
                Text = "You have not added favorites yet.",
                TextColor = AccentColor,
                VerticalOptions = LayoutOptions.Center
            };
            noFavs.SetDynamicResource(Label.FontFamilyProperty, "InterUIMedium");
            favouritesGrid.Children.Add(noFavs);

            originalContent.Children.Add(favouritesGrid);
            favouritesLayoutID.Content = originalContent;
            return favouritesLayoutID;
        }

        /// <summary>
        /// Builds the hidden profile panel: a two-column header with the round profile picture and
        /// the name and email labels, then four tappable menu rows divided by thin grey rules.
        /// uName and uEmail get no text here, so they stay empty until something else sets them.
        /// </summary>
        private ContentView BuildProfileLayout()
        {
            profileLayoutID = new ContentView
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(profileLayoutID, 1);

            var profileStack = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 30),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var userGrid = new Grid
            {
                ColumnSpacing = 20,
                RowSpacing = 20
            };
            userGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            userGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            ProfilePicFrameID = new StackLayout { Padding = new Thickness(0) };
            Grid.SetRow(ProfilePicFrameID, 0);
            Grid.SetColumn(ProfilePicFrameID, 0);

            // Android gets 55 and iOS 60; any other RuntimePlatform value gets 0 for both the
            // width and height requests. Example: on iOS the CircleImage asks for 60 by 60.
            double profilePicSize = Device.RuntimePlatform == Device.Android ? 55
                : Device.RuntimePlatform == Device.iOS ? 60
                : 0;
            ProfilePicIVID = new CircleImage
            {
                Aspect = Aspect.AspectFill,
                WidthRequest = profilePicSize,
                HeightRequest = profilePicSize
            };
            ProfilePicFrameID.Children.Add(ProfilePicIVID);
            userGrid.Children.Add(ProfilePicFrameID);

            // The -5 left padding pulls the text toward the picture, so with ColumnSpacing 20 the
            // visible gap becomes about 15.
            var userInfo = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(-5, 0, 0, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(userInfo, 0);
            Grid.SetColumn(userInfo, 1);

            uName = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.End
            };
            uName.SetDynamicResource(Label.FontFamilyProperty, "InterUISemiBold");
            userInfo.Children.Add(uName);

            uEmail = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.Start
            };
            uEmail.SetDynamicResource(Label.FontFamilyProperty, "InterUIRegular");
            userInfo.Children.Add(uEmail);
            userGrid.Children.Add(userInfo);
            profileStack.Children.Add(userGrid);

            // Only this first rule gets a 10-unit top margin, adding space between it and the user
            // header.
            var firstSeparator = CreateSeparator();
            firstSeparator.Margin = new Thickness(0, 10, 0, 0);
            profileStack.Children.Add(firstSeparator);

            // This row uses a 25-unit icon instead of 40 and widens the gap between icon and text
            // to 20 after creation; the other three rows keep the stack's default spacing.
            var completedRuns = CreateMenuRow("runer.png", 25, "Completed Runs", CRuns_Tapped);
            completedRuns.Spacing = 20;
            profileStack.Children.Add(completedRuns);
            profileStack.Children.Add(CreateSeparator());

            profileStack.Children.Add(CreateMenuRow("Invite.png", 40, "Invite friends", Invite_Tapped));
            profileStack.Children.Add(CreateSeparator());

            profileStack.Children.Add(CreateMenuRow("About.png", 40, "About", About_Tapped));
            profileStack.Children.Add(CreateSeparator());

            profileStack.Children.Add(CreateMenuRow("LogOut.png", 40, "Logout", Logout_Tapped));

            profileLayoutID.Content = profileStack;
            return profileLayoutID;
        }

        /// <summary>
        /// Builds the bottom bar in row 3 with three equal star columns, one tab per column.
        /// Explore starts in its active look (explore_active.png with AccentColor text) while
        /// favourites and profile use inactive images and DarkTextColor, which matches the explore
        /// panel being the one visible at start.
        /// </summary>
        private Grid BuildTabBar()
        {
            var tabBar = new Grid
            {
                Padding = new Thickness(0, 5, 0, 5),
                ColumnSpacing = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(tabBar, 3);
            Grid.SetColumn(tabBar, 0);
            tabBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tabBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tabBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var exploreTab = CreateTab(0, Explore_Tapped);
            exploreImageID = CreateTabImage("explore_active.png");
            exploreTab.Children.Add(exploreImageID);
            exploreLabelID = CreateTabLabel("Explore", AccentColor);
            exploreTab.Children.Add(exploreLabelID);
            tabBar.Children.Add(exploreTab);

            var favouritesTab = CreateTab(1, Favourties_Tapped);
            // A nested grid lets the badge lie over the icon and label, since both children sit in
            // its one cell.
            var favouritesGrid = new Grid();

            var favouritesStack = new StackLayout
            {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Center
            };
            favourtiesImageID = CreateTabImage("favourites_inactive.png");
            favouritesStack.Children.Add(favourtiesImageID);
            favourtiesLabelID = CreateTabLabel("Favorites", DarkTextColor);
            // The -8 top margin pulls the label up toward its icon; the other two tab labels have
            // no margin.
            favourtiesLabelID.Margin = new Thickness(0, -8, 0, 0);
            favouritesStack.Children.Add(favourtiesLabelID);
            favouritesGrid.Children.Add(favouritesStack);

            // Hidden at start. The margin moves it 25 units right and 15 up, and the padding moves
            // its content 15 right and 5 up again, placing it over the upper right of the
            // favourites icon.
            badgeCount = new Grid
            {
                IsVisible = false,
                Padding = new Thickness(15, -5, 0, 0),
                Margin = new Thickness(25, -15, 0, 0)
            };
            badgeCount.Children.Add(new CachedImage
            {
                Source = "count.png",
                HeightRequest = 65,
                WidthRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            });
            // Added after the count.png image in the same badge cell, so the number is drawn on
            // top of the image.
            favourtiesCountLabelID = CreateTabLabel("0", Color.White);
            badgeCount.Children.Add(favourtiesCountLabelID);
            favouritesGrid.Children.Add(badgeCount);

            favouritesTab.Children.Add(favouritesGrid);
            tabBar.Children.Add(favouritesTab);

            var profileTab = CreateTab(2, Profile_Tapped);
            profileImageID = CreateTabImage("profile_inactive.png");
            profileTab.Children.Add(profileImageID);
            profileLabelID = CreateTabLabel("Profile", DarkTextColor);
            profileTab.Children.Add(profileLabelID);
            tabBar.Children.Add(profileTab);

            return tabBar;
        }

        /// <summary>
        /// Returns a 35-by-35 image aligned to the end of its cell, with a new TapGestureRecognizer
        /// that forwards taps to the given handler.
        /// </summary>
        private static CachedImage CreateHeaderIcon(string source, EventHandler tapped)
        {
            var icon = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 35,
                HorizontalOptions = LayoutOptions.End,
                Source = source,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 35
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            icon.GestureRecognizers.Add(tap);
            return icon;
        }

        /// <summary>
        /// Each call makes a new spinner that is running from the moment it is created; each
        /// loading area needs its own instance because a view can have only one parent.
        /// </summary>
        private static ActivityIndicator CreateActivityIndicator()
        {
            return new ActivityIndicator
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                Color = AccentColor
            };
        }

        /// <summary>
        /// WordWrap together with centred text alignment keeps longer text centred over several
        /// lines, and the font family comes from the InterUIMedium dynamic resource.
        /// </summary>
        private static Label CreateLoadingLabel()
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = "Loading...",
                TextColor = AccentColor,
                VerticalOptions = LayoutOptions.Center
            };
            label.SetDynamicResource(Label.FontFamilyProperty, "InterUIMedium");
            return label;
        }

        /// <summary>
        /// A 0.5-unit grey rule that stretches across the profile stack's width.
        /// </summary>
        private static BoxView CreateSeparator()
        {
            return new BoxView
            {
                BackgroundColor = Color.Gray,
                HeightRequest = 0.5,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        /// <summary>
        /// Builds a horizontal row 50 units high holding an icon and a label; the same handler is
        /// attached through separate recognizers to the row, the icon and the label, so each of the
        /// three responds to a tap. imageSize sets both sides of the icon, so 25 gives a 25-by-25
        /// image.
        /// </summary>
        private static StackLayout CreateMenuRow(string imageSource, double imageSize, string text, EventHandler tapped)
        {
            var row = new StackLayout
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            var rowTap = new TapGestureRecognizer();
            rowTap.Tapped += tapped;
            row.GestureRecognizers.Add(rowTap);

            var image = new CachedImage
            {
                HeightRequest = imageSize,
                HorizontalOptions = LayoutOptions.Center,
                Source = imageSource,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = imageSize
            };
            var imageTap = new TapGestureRecognizer();
            imageTap.Tapped += tapped;
            image.GestureRecognizers.Add(imageTap);
            row.Children.Add(image);

            var label = new Label
            {
                Text = text,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            label.SetDynamicResource(Label.FontFamilyProperty, "InterUISemiBold");
            var labelTap = new TapGestureRecognizer();
            labelTap.Tapped += tapped;
            label.GestureRecognizers.Add(labelTap);
            row.Children.Add(label);

            return row;
        }

        /// <summary>
        /// Returns an empty vertical stack placed in row 0 and the given column of the tab bar,
        /// tappable as a whole through one recognizer; callers add the icon and label afterwards.
        /// </summary>
        private static StackLayout CreateTab(int column, EventHandler tapped)
        {
            var tab = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(tab, 0);
            Grid.SetColumn(tab, column);
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            tab.GestureRecognizers.Add(tap);
            return tab;
        }

        /// <summary>
        /// Every tab icon is 26 by 26, and AspectFit keeps each image's proportions within that
        /// square.
        /// </summary>
        private static Image CreateTabImage(string source)
        {
            return new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 26,
                HorizontalOptions = LayoutOptions.Center,
                Source = source,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 26
            };
        }

        /// <summary>
        /// Uses the small named font size; callers pass AccentColor for the active tab,
        /// DarkTextColor for inactive tabs, or white for the badge number.
        /// </summary>
        private static Label CreateTabLabel(string text, Color textColor)
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                Text = text,
                TextColor = textColor,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
