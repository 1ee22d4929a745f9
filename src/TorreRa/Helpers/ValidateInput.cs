using System.Linq;

namespace TorreRa.Helpers
{
    public static class ValidateInput
    {
        /// <summary>
        /// At least 8 characters, with at least one letter and one digit.
        /// </summary>
        public static bool isValidPasswordFormat(string password)
        {
            return password.Length >= 8 && password.Any(char.IsLetter) && password.Any(char.IsDigit);
        }
    }
}
