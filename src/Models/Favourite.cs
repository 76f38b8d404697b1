/*
 * Holds one favourite item of any kind, with destination, run, read, game and view fields side by
 * side, and picks a thumbnail according to its fav_type.
 */
using System;
using System.Linq;

namespace CalnoRo.Models
{
    public class Favourite
    {
        public long? id { get; set; }
        public bool isLineVisible { get; set; }
        /// <summary>
        /// Only booking and description default to empty strings; the other strings start null.
        /// </summary>
        public string booking { get; set; } = string.Empty;
        public string description { get; set; } = string.Empty;
        public string name { get; set; }
        public string image { get; set; }

        /// <summary>
        /// favThumb returns image when fav_type contains the substring Destination, otherwise
        /// thumbnail; the match is case-sensitive, so a lower-case destination falls to thumbnail,
        /// and fav_type must be set before reading this or Contains throws a
        /// NullReferenceException.
        /// </summary>
        public string favThumb
        {
            get
            {
                if(fav_type.Contains("Destination"))
                {
                    return image;
                }
                else
                {
                    // Any other fav_type, for example one naming a run, gets thumbnail, which is
                    // null if never assigned.
                    return thumbnail;
                }
            }
        }
        public string fav_type { get; set; }
        public string slug { get; set; }
        public string title { get; set; }
        public string type { get; set; }
        public string thumbnail { get; set; }
        public string organiser { get; set; }
        public string organiser_image { get; set; }
        public string cat_title { get; set; }
        public string location { get; set; }
        public bool promote { get; set; }
        public string description_view { get; set; }
        public string description_of_game { get; set; }
        public string features_key_points { get; set; }
        public string estimated_reading_time { get; set; }
        public string skill_level { get; set; }
        public string estimated_time { get; set; }
        public string type_of_game { get; set; }
        public string features_seen_view { get; set; }
        public string read_site_url { get; set; }
        public string featured_image { get; set; }
        public string view_type { get; set; }
        public string gpx_file { get; set; }
        public string features_of_route { get; set; }
        public string video_play_back_time { get; set; }
        public string route { get; set; }
        public string distance { get; set; }
        public string date_time { get; set; }
        /// <summary>
        /// view_image_url through treasure_hunt_id are plain strings carried along with the item;
        /// nothing in this class reads them.
        /// </summary>
        public string view_image_url { get; set; }
        public string base_url { get; set; }
        public string partner_id { get; set; }
        public string partner_token { get; set; }
        public string user_id { get; set; }
        public string city_id { get; set; }
        public string treasure_hunt_id { get; set; }
    }
}
