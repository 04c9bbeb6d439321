using System.Text.RegularExpressions;

namespace SBase
{
    /// <summary>
    /// Checks of text fields before they are sent to outside systems.
    /// </summary>
    public static class ValidateText
    {
        /// <summary>
        /// Returns the address unchanged when it is a well-formed email address, otherwise an
        /// empty string; null and empty give an empty string.
        /// </summary>
        public static string VerifyEmail(string pEmail)
        {
            if (string.IsNullOrEmpty(pEmail))
                return "";

            const string expression = @"^([0-9a-zA-Z]([-\.\w]*[0-9a-zA-Z])?@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$";
            return Regex.IsMatch(pEmail, expression) ? pEmail : "";
        }
    }
}
