// Stand-in for the ImageCircle.Forms.Plugin plug-in, which no registry here serves: an Image with
// the border colour the XAML sets; the round clip is the plug-in renderer's work.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public Color BorderColor { get; set; }
    }
}
