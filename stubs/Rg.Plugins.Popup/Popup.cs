// Stand-in for the Rg.Plugins.Popup plug-in, which no registry here serves: a popup page and a
// real stack of the popups shown, with the navigation extensions the app calls. The device
// stand-in shows and hides the pages it reports.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => stack;

        public event EventHandler<PopupPage> Pushed;
        public event EventHandler<PopupPage> Popped;

        public Task PushAsync(PopupPage page)
        {
            stack.Add(page);
            Pushed?.Invoke(this, page);
            return Task.CompletedTask;
        }

        public Task PopAllAsync()
        {
            while (stack.Count > 0)
            {
                var page = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                Popped?.Invoke(this, page);
            }
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.PushAsync(page);

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true)
            => PopupNavigation.Instance.PopAllAsync();
    }
}
