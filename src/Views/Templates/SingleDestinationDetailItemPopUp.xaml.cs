/*
 * Shows one destination's details in a popup. The constructor must load the XAML controls before
 * UIInit fills them from the model: header image, promote banner, organiser, title and a
 * description picked by the item's type. Tapping close pops every open popup.
 */
using CalnoRo.Models;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleDestinationDetailItemPopUp 
    {

        public SingleDestinationDetailItemPopUp(SingleDestinationModel model)
        {
            InitializeComponent();

            UIInit(model);

        }

        void UIInit(SingleDestinationModel item)
        {

            // A null or empty featured_image falls back to the bundled app icon.
            headerImage.Source = !string.IsNullOrEmpty(item.featured_image) ? item.featured_image : "RCAppIcon.jpg";
            promoteLayout.IsVisible = item.promote;
            description.Text = item.description;
            organisation.Text = item.organiser;
            orgImg.Source = item.organiser_image;

            headertitle.Text = item.title;

            // Type "view" shows description_view and "play" shows description_of_game; any other
            // type keeps the plain description already set above.
            if (item.type == "view")
            {
                description.Text = item.description_view;  
            }

            else if (item.type == "play")
            {
                description.Text = item.description_of_game;
            }

            else
            {
                description.Text = item.description;
            }
        }

        void CloseBtn_Tapped(object sender, System.EventArgs e)
        {
            // Only pops when the popup stack is not empty.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Navigation.PopAllPopupAsync(true);             

            }
        }
    }
}
