/*
 * Holds one notification about a post and derives a single description from three candidate text
 * fields.
 */
namespace CalnoRo.Models
{
    public class Notification
    {
        /// <summary>
        /// post_id is nullable, so a missing id stays null.
        /// </summary>
        public long? post_id { get; set; }
        public bool isLineVisible { get; set; }
        public string post_title { get; set; }

        public string post_type { get; set; }
       
        public string thumbnail { get; set; }
        
        public string description { get; set; }
        public string description_view { get; set; }
        
        public string description_of_game { get; set; }
        
        public string post_date { get; set; }

        

        /// <summary>
        /// description_ returns the first non-empty of description_of_game, then description_view,
        /// then description; if all are empty, description is returned as is, which may be null.
        /// </summary>
        public string description_
        {
            get
            {
                if (!string.IsNullOrEmpty(description_of_game))
                {
                    return description_of_game;
                }
                else if (!string.IsNullOrEmpty(description_view))
                {
                    return description_view;
                }
                else
                {
                    return description;
                }

            }
        }
    }
}
