/*
 * Maps fixed error keys to user-facing messages.
 */
using System.Collections.Generic;

namespace TorreRa.ErrorMessages
{
    public class ErrorMessages
    {
        public static Dictionary<string, string> _dictErrorList = new Dictionary<string, string>
        {
            {"NoDataPortfolioGraph","No data available."}
        };
        /// <summary>
        /// An unknown key returns an empty string. A null key makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public static string GetErrorMessageForErrorType(string ErrorMessagekey)
        {
            string value = "";
            if(_dictErrorList.TryGetValue(ErrorMessagekey,out value))
            {
                return value;
            }
            else
            {
                return "";
            }
        }
    }
}
