/*
 * Holds policy text in two properties, Content and content, which differ only by case.
 */
namespace CalnoRo.Models
{
    public class PrivacyPolicyModel
    {
        public string Content { get; set; }

        public string content { get; set; }
    }
}
