/*
 * Holds one completed run entry as a flat set of string, flag and id fields covering description,
 * organiser, location, route, distance, timing and media details; it has no behaviour of its own.
 */
namespace CalnoRo.Models
{
    public class CompletedRun
    {
        /// <summary>
        /// id is nullable, so a missing identifier stays null rather than becoming zero.
        /// </summary>
        public long? id { get; set; }
        /// <summary>
        /// Only booking and description default to empty strings; every other string field stays
        /// null until assigned.
        /// </summary>
        public string booking { get; set; } = string.Empty;
        public string description { get; set; } = string.Empty;
        public bool isLineVisible { get; set; }
        public string name { get; set; }
        public string image { get; set; }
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
        public string features_of_route { get; set; }
        public string video_play_back_time { get; set; }
        public string route { get; set; }
        public string distance { get; set; }
        /// <summary>
        /// gpx_file, like distance and route, is kept as raw text; nothing here parses or checks
        /// its format.
        /// </summary>
        public string gpx_file { get; set; }
        public string date_time { get; set; }
    }
}
