// The device stand-in. No phone or renderer runs on these machines, so this plays the phone's
// part and no more: the platform services Xamarin.Forms asks for, one main thread that every
// await and timer returns to, pages shown and hidden as the platform does, alerts answered, the
// native helpers, the Facebook sign-in stand-in and a web view that reports each page as loaded.
// Taps and typed text reach the app the way a finger gives them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CalnoRo;
using CalnoRo.Helpers;
using CalnoRo.Interfaces;
using CalnoRo.Services;
using CarouselView.FormsPlugin.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Social.Data;

namespace Host
{
    public class Phone : SynchronizationContext, IDisposable, IPlatformServices, ISystemResourcesProvider, INativeHelper, IOrientationHandler, IFacebookManager
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly List<Page> modals = new List<Page>();
        readonly HashSet<WebView> loaded = new HashSet<WebView>();
        readonly Recorder output;
        Page mainPage;

        public App App { get; private set; }

        /// <summary>The answer given to an alert that has an accept button.</summary>
        public bool AlertAnswer { get; set; } = true;

        /// <summary>The user the Facebook sign-in answers with; none makes it fail.</summary>
        public FacebookUser FacebookUser { get; set; }

        public bool HasQuit { get; private set; }

        public Page Current => modals.LastOrDefault() ?? mainPage;

        /// <summary>All the device has printed: pages, alerts, toasts, shares and the app's logs.</summary>
        public string Printed => output.ToString();

        public Phone(string serverUrl)
        {
            AppConstants.ServerUrl = serverUrl.TrimEnd('/');
            Device.PlatformServices = this;
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
            DependencyService.RegisterSingleton<INativeHelper>(this);
            DependencyService.RegisterSingleton<IOrientationHandler>(this);
            DependencyService.RegisterSingleton<IFacebookManager>(this);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                var answer = alert.Accept != null && AlertAnswer;
                Print($"ALERT {alert.Title} {alert.Message} [{(answer ? alert.Accept : alert.Cancel)}]");
                Post(_ => alert.SetResult(answer), null);
            });
            PopupNavigation.Instance.Pushed += Popup_Pushed;
            PopupNavigation.Instance.Popped += Popup_Popped;
            Console.SetOut(output = new Recorder(Console.Out));
        }

        /// <summary>Switches the device off, so that another can start in this process.</summary>
        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            PopupNavigation.Instance.Pushed -= Popup_Pushed;
            PopupNavigation.Instance.Popped -= Popup_Popped;
            PopupNavigation.Instance.PopAllAsync();
            Console.SetOut(output.Screen);
        }

        void Popup_Pushed(object sender, PopupPage popup) => Show(popup);

        void Popup_Popped(object sender, PopupPage popup) => popup.SendDisappearing();

        /// <summary>Creates the app, shows its first page and sends start.</summary>
        public void Start() => Do(() =>
        {
            App = new App();
            App.ModalPushed += (sender, e) =>
            {
                Current.SendDisappearing();
                modals.Add(e.Modal);
                Show(e.Modal);
            };
            App.ModalPopped += (sender, e) =>
            {
                // A page left under a new main page is already gone from the screen.
                if (!modals.Remove(e.Modal))
                    return;
                e.Modal.SendDisappearing();
                Show(Current);
            };
            App.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    ShowMainPage();
            };
            ShowMainPage();
            App.SendStart();
        });

        void ShowMainPage()
        {
            Current?.SendDisappearing();
            modals.Clear();
            mainPage = App.MainPage;
            Show(mainPage);
        }

        void Show(Page page)
        {
            Print((page is PopupPage ? "POPUP " : "PAGE ") + page.GetType().Name);
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            // The web view: each page reports itself as loaded, and a script is only printed.
            foreach (var webView in Descendants(page, true).OfType<WebView>().Where(loaded.Add))
            {
                var url = (webView.Source as UrlWebViewSource)?.Url;
                Print("WEB " + url);
                ((IWebViewController)webView).EvaluateJavaScriptRequested += script =>
                {
                    Print("SCRIPT " + script);
                    return Task.FromResult<string>(null);
                };
                ((IWebViewController)webView).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, webView.Source, url, WebNavigationResult.Success));
            }
        }

        void Print(string line) => Console.WriteLine(line);

        /// <summary>The hardware back button: where the page does not handle it, the app is left.</summary>
        public void Back() => Do(() =>
        {
            if (!Current.SendBackButtonPressed())
                QuitApplication();
        });

        /// <summary>Runs action on the main thread, then what it queued there, until nothing more is ready.</summary>
        public void Do(Action action)
        {
            var outer = SynchronizationContext.Current;
            SetSynchronizationContext(this);
            try
            {
                action();
                while (queue.TryTake(out var next))
                    next();
            }
            finally
            {
                SetSynchronizationContext(outer);
            }
        }

        /// <summary>Runs the main thread until probe gives a value, or throws after the time-out.</summary>
        public T WaitFor<T>(Func<T> probe, double seconds = 15)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                var value = default(T);
                Do(() => value = probe());
                if (!EqualityComparer<T>.Default.Equals(value, default))
                    return value;
                if (DateTime.Now > end)
                    throw new TimeoutException("Nothing came on " + Current?.GetType().Name + ". Printed:\n" + Printed);
                if (queue.TryTake(out var action, 20))
                    Do(action);
            }
        }

        /// <summary>The visible elements under root, as the screen shows them (or all of them, hidden too): a
        /// carousel shows its current item, a list its header (its rows are items, not elements).</summary>
        public static IEnumerable<Element> Descendants(Element root, bool hiddenToo = false)
        {
            var children = root is CarouselViewControl carousel
                ? carousel.ItemsSource.Cast<Element>().Skip(carousel.Position).Take(1)
                : root is ListView list && list.Header is View header
                    ? new[] { header }
                    : ((IElementController)root).LogicalChildren;
            foreach (var child in children.Where(c => hiddenToo || !(c is VisualElement v) || v.IsVisible))
            {
                yield return child;
                foreach (var descendant in Descendants(child, hiddenToo))
                    yield return descendant;
            }
        }

        /// <summary>A tap on the text, image file or name given, once it shows: on a button, it clicks;
        /// elsewhere the nearest tap recognizer, on the element or around it, gets it.</summary>
        public void Tap(string target)
        {
            var (element, view, _) = WaitFor(() => Descendants(PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Current).SelectMany(Targets)
                .FirstOrDefault(candidate => candidate.text?.Trim() == target || candidate.element.StyleId == target));
            Do(() =>
            {
                if (element is Button button)
                    ((IButtonController)button).SendClicked();
                else
                {
                    var tap = (element as GestureElement)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    for (Element e = view; tap == null; e = e.Parent)
                        tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    tap.SendTapped(view);
                }
            });
        }

        // A label with spans is tapped through its spans, which share its place on screen.
        static IEnumerable<(Element element, View view, string text)> Targets(Element e) =>
            e is Label label && label.FormattedText != null
                ? label.FormattedText.Spans.Select(span => ((Element)span, (View)label, span.Text))
                : new[] { (e, e as View, Text(e)) };

        static string Text(Element element) => element switch
        {
            Label label => label.Text,
            Button button => button.Text,
            Image image => (image.Source as FileImageSource)?.File,
            _ => null,
        };

        /// <summary>Types text into the named entry, editor or search bar of the page shown.</summary>
        public void Type(string name, string text) => Do(() => Current.FindByName<InputView>(name).Text = text);

        /// <summary>The keyboard's enter key on the named entry or search bar.</summary>
        public void Enter(string name) => Do(() =>
        {
            if (Current.FindByName<Element>(name) is SearchBar bar)
                ((ISearchBarController)bar).OnSearchButtonPressed();
            else
                ((IEntryController)Current.FindByName<Entry>(name)).SendCompleted();
        });

        /// <summary>The first visible element of the page shown that matches.</summary>
        public T Find<T>(Func<T, bool> match) where T : Element => Descendants(Current).OfType<T>().FirstOrDefault(match);

        /// <summary>The first visible list of the page shown.</summary>
        public ListView List => Descendants(Current).OfType<ListView>().FirstOrDefault();

        /// <summary>A touch on the item at index of the first visible list.</summary>
        public void Select(int index) => Do(() => List.SelectedItem = List.ItemsSource.Cast<object>().ElementAt(index));

        // The main thread.
        public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));

        public override void Send(SendOrPostCallback callback, object state) => callback(state);

        // The platform services.
        public bool IsInvokeRequired => false;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => queue.Add(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) =>
            Task.Delay(interval).ContinueWith(_ => queue.Add(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }));

        public Ticker CreateTicker() => throw new NotSupportedException("No animation runs without a renderer.");

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Medium => 16,
            NamedSize.Large => 20,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => new Storage();

        public void OpenUriAction(Uri uri) => Print("OPEN " + uri);

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();

        // The native helpers.
        public void ShowToast(string message) => Print("TOAST " + message);

        public void QuitApplication()
        {
            Print("QUIT");
            HasQuit = true;
        }

        public void ForceLandscape() => Print("ORIENTATION landscape");

        public void ForcePortrait() => Print("ORIENTATION portrait");

        // The Facebook sign-in stand-in.
        public void Login(Action<FacebookUser, string> onLoginComplete) =>
            queue.Add(() => onLoginComplete(FacebookUser, FacebookUser == null ? "Facebook sign-in failed: no Facebook account on this device." : null));

        public void Logout() => Print("FACEBOOK logged out");

        /// <summary>The app's own storage (the image cache), a folder of the temporary folder.</summary>
        class Storage : IIsolatedStorageFile
        {
            static readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "calnoro-storage")).FullName;

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Path.Combine(Root, path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Path.Combine(Root, path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Path.Combine(Root, path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTime(Path.Combine(Root, path)));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Path.Combine(Root, path), mode, access, share));
        }

        /// <summary>Keeps what is printed, and shows it too.</summary>
        class Recorder : TextWriter
        {
            readonly StringBuilder text = new StringBuilder();

            public Recorder(TextWriter screen) => Screen = screen;

            public TextWriter Screen { get; }

            public override Encoding Encoding => Screen.Encoding;

            public override void Write(char value) => Write(value.ToString());

            public override void Write(string value)
            {
                lock (text)
                    text.Append(value);
                Screen.Write(value);
            }

            public override string ToString()
            {
                lock (text)
                    return text.ToString();
            }
        }
    }
}
