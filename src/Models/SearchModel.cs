/*
 * Holds one search result and turns its type into display values: Distance, Time and distance_time
 * each pick different raw fields for the types run, read, play and view, and IsDotVisible reports
 * whether both Distance and Time have text. Type matches are exact and case-sensitive, so any
 * other value, or null, yields an empty string.
 */
namespace CalnoRo.Models
{
    public class SearchModel
    {
        public long? id { get; set; }

        /// <summary>
        /// thumbnail defaults to a fixed image file name rather than null, so a result without one
        /// still names an image.
        /// </summary>
        public string thumbnail { get; set; } = "defalut_image.png";

        public bool isLineVisible { get; set; }

        public string title { get; set; }

        public string type { get; set; }

        public string slug { get; set; }

        public string url { get; set; }

        /// <summary>
        /// IsDotVisible is true only when both Time and Distance are non-empty; a view result is
        /// never true because its Time is always empty, and a run needs both route and
        /// video_play_back_time set.
        /// </summary>
        public bool IsDotVisible
        {
            get
            {
                if (!string.IsNullOrEmpty(Time) && !string.IsNullOrEmpty(Distance))
                    return true;
                else return false;
            }
        }
        /// <summary>
        /// Distance does not read the distance field: for run it returns route, for read
        /// features_key_points, for play type_of_game and for view view_type.
        /// </summary>
        public string Distance
        {
            get
            {
                if (type == "run")
                {
                    return route;//route
                }
                if (type == "read")
                {
                    return features_key_points;
                }
                if (type == "play")
                {
                    return type_of_game;
                }
                if (type == "view")
                {
                    return view_type;
                }

                return "";


            }
        }
        /// <summary>
        /// Time gives the duration text for run, read and play; view has no duration and returns an
        /// empty string.
        /// </summary>
        public string Time
        {
            get
            {
                if (type == "run")
                {
                    return video_play_back_time;
                }
                if (type == "read")
                {
                    return estimated_reading_time;
                }
                if (type == "play")
                {
                    return estimated_time;
                }
                if (type == "view")
                {
                    return "";
                }

                return "";

            }
        }
        public string distance_time
        {
            get
            {
                if (type == "run")
                {
                    // Run joins the two raw fields with a hyphen, so distance 5 km and time 30 min
                    // give 5 km-30 min; null parts become empty, leaving just a hyphen when both
                    // are missing.
                    return $"{distance}-{video_play_back_time}";
                }
                if (type == "read")
                {
                    return estimated_reading_time;
                }
                if (type == "play")
                {
                    return estimated_time;
                }
                if (type == "view")
                {
                    // For view this returns view_type, the same value Distance returns.
                    return view_type;
                }

                return "";

            }
        }
        public string status { get; set; }

        public string date { get; set; }

        public string modified { get; set; }

        public object tags { get; set; }

        public object comments { get; set; }

        public string description_view { get; set; }

        public string features_seen_view { get; set; }

        public string featured_image { get; set; }

        public string description { get; set; }

        public string view_image_url { get; set; }

        public string view_type { get; set; }

        public bool promote { get; set; }

        public string organiser { get; set; }

        public string organiser_image { get; set; }

        public string description_of_game { get; set; }

        public string route { get; set; }

        public string features_key_points { get; set; }

        public string type_of_game { get; set; }

        public string video_play_back_time { get; set; }

        public string estimated_reading_time { get; set; }

        public string read_site_url { get; set; }

        public string distance { get; set; }

        public string features_of_route { get; set; }

        public string estimated_time { get; set; }

        public string skill_level { get; set; }

        public string game_site_url { get; set; }

        public string gpx_file { get; set; }

        public string base_url { get; set; }

        public string partner_id { get; set; }

        public string partner_token { get; set; }

        public string user_id { get; set; }

        public string city_id { get; set; }

        public string treasure_hunt_id { get; set; }

        public string destination_title { get; set; }
    }
}
