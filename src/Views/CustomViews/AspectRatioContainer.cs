using Xamarin.Forms;

namespace CalnoRo.Views.CustomViews
{
    /// <summary>
    /// Holds an image; ImageToSize names the image whose proportions the platform renderer sizes
    /// the container by.
    /// </summary>
    public class AspectRatioContainer : ContentView
    {
        public string ImageToSize { get; set; }
    }
}
