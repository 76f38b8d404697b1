/*
 * A reusable header view that exposes the first gesture recognizer on its XAML-declared backBtn as
 * the BackTapped property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalnoRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderView : ContentView
    {
        public GestureRecognizer BackTapped
        {
            get => backBtn.GestureRecognizers.Count > 0 ? backBtn.GestureRecognizers[0] as GestureRecognizer : null;
            set
            {
                // Only slot zero is replaced when one exists. Null is never added to an empty
                // list.
                if (backBtn.GestureRecognizers.Count > 0)
                    backBtn.GestureRecognizers[0] = value;
                else if (value != null)
                    backBtn.GestureRecognizers.Add(value);
            }
        }

		public HeaderView ()
		{
			InitializeComponent ();
		}
	}
}
