// Stand-in for the FFImageLoading.Forms plug-in, which no registry here serves: a plain Image,
// without the caching that the plug-in's renderer adds.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}
