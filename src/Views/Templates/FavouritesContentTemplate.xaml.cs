using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavouritesContentTemplate : ContentView
    {
        public FavouritesContentTemplate()
        {
            // Builds the XAML layout; its bindings read favThumb, cat_title and title.
            InitializeComponent();
        }
    }
}
