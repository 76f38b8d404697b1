/*
 * Builds the dashboard's list cells. Both favourite kinds share one factory that stacks a thin
 * gray line above their template view, while destination cells hold their template alone.
 */
using CalnoRo.Views.Templates;
using Xamarin.Forms;

namespace CalnoRo.Views
{
    public partial class NewDashboard : ContentPage
    {
        private static ViewCell CreateFavouriteDestinationCell()
        {
            return CreateFavouriteCell(new FavouritesDestinationTemplate());
        }

        private static ViewCell CreateFavouriteContentCell()
        {
            return CreateFavouriteCell(new FavouritesContentTemplate());
        }

        private static ViewCell CreateFavouriteCell(View itemView)
        {
            // The negative bottom margin of 5 pulls the item view up toward the half-unit line.
            var separator = new BoxView
            {
                BackgroundColor = Color.Gray,
                HeightRequest = 0.5,
                Margin = new Thickness(0, 0, 0, -5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Each item's binding context decides, through its isLineVisible value, whether the
            // line shows.
            separator.SetBinding(VisualElement.IsVisibleProperty, "isLineVisible");

            var layout = new StackLayout { Padding = new Thickness(0) };
            layout.Children.Add(separator);
            layout.Children.Add(itemView);

            return new ViewCell { View = layout };
        }

        private static ViewCell CreateDestinationCell()
        {
            return new ViewCell { View = new DestinationsTemplate() };
        }
    }
}
