/*
 * Popup page, based on the Rg.Plugins.Popup PopupPage, whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using CalnoRo.Services;
using Plugin.Connectivity;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RCLoader : PopupPage
    {
        public RCLoader()
        {
            // Builds the XAML-declared content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
