using System.Text.RegularExpressions;

namespace CalnoRo.Helpers
{
    public static class AppHelpers
    {
        /// <summary>
        /// The same check the pages' inline email errors make: trimmed, case-insensitive.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            return Regex.IsMatch((email ?? string.Empty).Trim(), AppConstants.RegExp_Email, RegexOptions.IgnoreCase);
        }
    }
}
