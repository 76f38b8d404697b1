/*
 * Holds a page-style record with identity, text, status and metadata fields, plus several loosely
 * typed object fields that keep whatever nested values are assigned to them.
 */
namespace CalnoRo.Models
{
    public class AboutModel
    {
        /// <summary>
        /// Content and content are separate properties that differ only in case; Content starts as
        /// an empty string while content starts as null.
        /// </summary>
        public string Content { get; set; } = string.Empty;        
        public long? id { get; set; }      
        public string type { get; set; } = string.Empty;      
        public string slug { get; set; } = string.Empty;
        public string url { get; set; } = string.Empty;
        public string status { get; set; } = string.Empty;
        public string title { get; set; } = string.Empty;
        public string title_plain { get; set; } = string.Empty;
        public string content { get; set; }
        public string excerpt { get; set; } = string.Empty;
        public string date { get; set; } = string.Empty;
        public string comment_status { get; set; } = string.Empty;
        public object categories { get; set; }
        public object tags { get; set; }
        public object author { get; set; }
        public object comments { get; set; }
        public object attachments { get; set; }
        public int comment_count { get; set; }
        public object custom_fields { get; set; }
    }
}
