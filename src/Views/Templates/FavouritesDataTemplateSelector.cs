/*
 * Picks a template for each favourite: items whose fav_type is exactly "Destination" get
 * DestinationTemplate, and every other item gets ContentTemplate.
 */
using Xamarin.Forms;

using CalnoRo.Models;

namespace CalnoRo.Views.Templates
{
    public class FavouritesDataTemplateSelector : DataTemplateSelector
    {

  
        public DataTemplate ContentTemplate { get; set; }

        public DataTemplate DestinationTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws if the bound item is not a Favourite.
            var favourite = (Favourite)item;

            if (favourite.fav_type == "Destination")
                return DestinationTemplate;

            return ContentTemplate;
        }
    }
}
