/*
 * Exposes two bindable strings, an image and a text, on a reusable view whose compiled XAML layout
 * is built by InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleDestinationItem : ContentView
    {
        public SingleDestinationItem() => InitializeComponent();

        /// <summary>
        /// Registered under the wrapper property's own name; it defaults to an empty string, so an
        /// unset value reads as "" not null, and it binds OneWay, from source to view.
        /// </summary>
        public static BindableProperty ImageProperty =
            BindableProperty.Create(
                      "DestintaionItemImage",
                      typeof(string),
                       typeof(SingleDestinationItem),
                       string.Empty, BindingMode.OneWay
            );




        /// <summary>
        /// Same pattern as ImageProperty, for the text value.
        /// </summary>
        public static BindableProperty TextProperty =
           BindableProperty.Create(
                     "DestintaionItemText",
                     typeof(string),
                      typeof(SingleDestinationItem),
                      string.Empty, BindingMode.OneWay
           );






        public string DestintaionItemImage
        {
            // Wrappers only forward to GetValue/SetValue, so bindings and code share one stored
            // value.
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public string DestintaionItemText
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
