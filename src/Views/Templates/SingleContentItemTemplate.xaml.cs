/*
 * Defines a Xamarin.Forms view for showing one content item, with six bindable properties (header
 * image, thumbnail, a promote flag, title, location and description) that a parent page or list
 * binds values into. Each CLR property wraps GetValue and SetValue on its static BindableProperty,
 * so bindings and code read and write one shared stored value. The constructor builds the XAML
 * layout first, then subscribes handlers to the view's property, binding-context and focus events.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace CalnoRo.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleContentItemTemplate : ContentView
    {
        /// <summary>
        /// String properties default to string.Empty, not null, so an unbound property reads as an
        /// empty string. TwoWay makes any binding that sets no mode of its own also push changes
        /// made on this view back to the source.
        /// </summary>
        public static BindableProperty SingleContentHeaderImageProperty = BindableProperty.Create(
                    nameof(SingleContentHeaderImage), typeof(string), typeof(SingleContentItemTemplate), string.Empty, BindingMode.TwoWay);

        public static BindableProperty SingleContentThumbnailProperty = BindableProperty.Create(
                    nameof(SingleContentThumbnail), typeof(string), typeof(SingleContentItemTemplate), string.Empty, BindingMode.TwoWay);

        /// <summary>
        /// The bool default is false, so the promote flag stays off until a binding or caller sets
        /// it.
        /// </summary>
        public static BindableProperty SingleContentPromoteVisbiltyProperty = BindableProperty.Create(
                    nameof(SingleContentPromoteVisbility), typeof(bool), typeof(SingleContentItemTemplate), default(bool), BindingMode.TwoWay);

        public static BindableProperty SingleContentTitleProperty = BindableProperty.Create(
                    nameof(SingleContentTitle), typeof(string), typeof(SingleContentItemTemplate), string.Empty, BindingMode.TwoWay);

        public static BindableProperty SingleContentLocationProperty = BindableProperty.Create(
                    nameof(SingleContentLocation), typeof(string), typeof(SingleContentItemTemplate), string.Empty, BindingMode.TwoWay);

        public static BindableProperty SingleContentDescriptionProperty = BindableProperty.Create(
                    nameof(SingleContentDescription), typeof(string), typeof(SingleContentItemTemplate), string.Empty, BindingMode.TwoWay);

        /// <summary>
        /// Setting a new value through SetValue raises PropertyChanged with this property's name,
        /// and bindings are updated through the same store.
        /// </summary>
        public string SingleContentHeaderImage
        {
            get { return (string)GetValue(SingleContentHeaderImageProperty); }
            set { SetValue(SingleContentHeaderImageProperty, value); }
        }

        public string SingleContentThumbnail
        {
            get { return (string)GetValue(SingleContentThumbnailProperty); }
            set { SetValue(SingleContentThumbnailProperty, value); }
        }

        public bool SingleContentPromoteVisbility
        {
            get { return (bool)GetValue(SingleContentPromoteVisbiltyProperty); }
            set { SetValue(SingleContentPromoteVisbiltyProperty, value); }
        }


        public string SingleContentTitle
        {
            get { return (string)GetValue(SingleContentTitleProperty); }
            set { SetValue(SingleContentTitleProperty, value); }
        }

        public string SingleContentLocation
        {
            get { return (string)GetValue(SingleContentLocationProperty); }
            set { SetValue(SingleContentLocationProperty, value); }
        }

        public string SingleContentDescription
        {
            get { return (string)GetValue(SingleContentDescriptionProperty); }
            set { SetValue(SingleContentDescriptionProperty, value); }
        }

        public SingleContentItemTemplate()
        {
            // Loads the compiled XAML and builds the visual tree, so it runs before anything that
            // touches the view's content.
            InitializeComponent();

            // This handler sees every bindable property change on the view, including each of the
            // six defined above.
            PropertyChanged += SingleContentItemTemplate_PropertyChanged;
            BindingContextChanged += SingleContentItemTemplate_BindingContextChanged;

            this.Focused += SingleContentItemTemplate_Focused;
        }

        void SingleContentItemTemplate_Focused(object sender, FocusEventArgs e)
        {
        }


        void SingleContentItemTemplate_BindingContextChanged(object sender, EventArgs e)
        {
        }


        void SingleContentItemTemplate_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
