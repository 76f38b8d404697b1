/*
 * Shows one DestinationModel in a popup page, filling the title, location, description and header
 * image once at construction; tapping close dismisses the popups.
 */
using System;
using CalnoRo.Models;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleContentScreenPopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SingleContentScreenPopUp(DestinationModel item)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the named controls this method writes
            // to.
            UIInit(item);
        }

        private void UIInit(DestinationModel item)
        {
            this.title.Text = item.title;
            this.location.Text = item.location;
            this.description.Text = item.description;

            // A null or empty image falls back to the bundled RCAppIcon.jpg.
            this.headerImage.Source = !string.IsNullOrEmpty(item.image) ? item.image : "RCAppIcon.jpg";
        }

        private void CloseBtn_Tapped(object sender, EventArgs e)
        {
            // Pops every open popup, not only this one, with animation, and skips the call when
            // the stack is empty.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                this.Navigation.PopAllPopupAsync(true);
        }
    }
}
