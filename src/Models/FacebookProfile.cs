/*
 * Describes a Facebook profile as a tree of plain classes: the profile holds a picture, cover, age
 * range and device list, and the picture nests a data object with the image address.
 */
using Newtonsoft.Json;

namespace FBLogin.Models
{
    public class FacebookProfile
    {
        public string Name { get; set; }

        public Picture Picture { get; set; }

        public string Locale { get; set; }

        public string Link { get; set; }

        public Cover Cover { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// JsonProperty maps the snake_case keys age_range, first_name and last_name; the other
        /// properties bind by their own names.
        /// </summary>
        [JsonProperty("age_range")]
        public AgeRange AgeRange { get; set; }

        /// <summary>
        /// Devices is null, not empty, when no device list is assigned.
        /// </summary>
        public Device[] Devices { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        public string Gender { get; set; }

        public bool IsVerified { get; set; }

        public string Id { get; set; }
    }

    public class Picture
    {
        public Data Data { get; set; }
    }

    public class Data
    {
        public bool IsSilhouette { get; set; }
        public string Url { get; set; }
    }

    public class Cover
    {
        public string Id { get; set; }
        public int OffsetY { get; set; }
        public string Source { get; set; }
    }

    public class AgeRange
    {
        public int Min { get; set; }
    }

    public class Device
    {
        public string Os { get; set; }
    }

   
}
