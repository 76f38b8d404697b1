namespace CalnoRo.Models
{
    /// <summary>
    /// A destination's post: the same fields and list labels as a search result, and the post's
    /// own ad link.
    /// </summary>
    public class SingleDestinationModel : SearchModel
    {
        public string post_ad_field { get; set; }
    }
}
