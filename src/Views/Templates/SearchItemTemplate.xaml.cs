/*
 * Code-behind for a XAML-defined content view whose only work is loading its compiled markup on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchItemTemplate : ContentView
    {
        public SearchItemTemplate()
        {
            InitializeComponent();
        }
    }
}
