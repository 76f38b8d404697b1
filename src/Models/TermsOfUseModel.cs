namespace CalnoRo.Models
{
    /// <summary>
    /// A page's text, in the same shape as the privacy policy's.
    /// </summary>
    public class TermsOfUseModel : PrivacyPolicyModel
    {
    }
}
