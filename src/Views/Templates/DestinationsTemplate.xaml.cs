using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DestinationsTemplate : ContentView
    {
        public DestinationsTemplate()
        {
            // Builds the XAML layout; its bindings read image, title and location.
            InitializeComponent();
        }
    }
}
