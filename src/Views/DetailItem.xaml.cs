/*
 * A Xamarin.Forms view showing an image, title and description, all set once from the
 * constructor's arguments.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailItem : ContentView
    {
        public DetailItem(string _title, string _description, string _imgSource)
        {
            // Must run first, since it creates the img, title and description elements declared in
            // the XAML.
            InitializeComponent();

            // The string converts implicitly to an ImageSource, read as a file path or a URI.
            img.Source = _imgSource;
            title.Text = _title;
            description.Text = _description;
        }
    }
}
