/*
 * Code-behind for a XAML-defined content view; the constructor only loads its markup, which is
 * compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavouritesDestinationTemplate : ContentView
    {
        public FavouritesDestinationTemplate()
        {
            InitializeComponent();
        }
    }
}
