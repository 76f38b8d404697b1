/*
 * Holds a destination entry with text, location, promotion and booking fields, and builds an image
 * source for display.
 */
using System;
using Xamarin.Forms;


namespace CalnoRo.Models
{
    public class DestinationModel
    {
        
             
        /// <summary>
        /// id is nullable yet defaults to 0, so it is zero unless explicitly set to null.
        /// </summary>
        public long? id { get; set; } = 0;
        public string slug { get; set; } = string.Empty;
        public string title { get; set; } = string.Empty;

        public string description { get; set; } = string.Empty;
        public string image { get; set; } = "defalut_image.png";
        /// <summary>
        /// Each read creates a new UriImageSource for one fixed address with caching turned off,
        /// independent of the image field.
        /// </summary>
        public UriImageSource URIImage
        {
            get
            {
                return new UriImageSource()
                {
                    Uri = new Uri("https://media.example/admin/wp-content/uploads/2019/03/1440x560.jpg"),
                    CachingEnabled = false
                };
            }

        }
        public string location { get; set; }
        public bool promote { get; set; }
        public string ad_link { get; set; } = string.Empty;
        public string booking { get; set; } = string.Empty;
        
        public int Index { get; set; }

        public string url { get; set; }

    }
}
