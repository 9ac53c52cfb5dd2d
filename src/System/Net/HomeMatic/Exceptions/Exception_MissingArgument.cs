/*
 * Exception listing the arguments an API call needs, either as a flat list or as groups of
 * alternatives.
 */
using System.Collections.Generic;

namespace System.Net.HomeMatic.Exceptions
{
    public class Exception_MissingArgument : Exception
    {
        public Exception_MissingArgument(String[] RequiredArguments) : base("The called Api Function requires arguments: " + string.Join(", ", RequiredArguments))
        {
        }
        public Exception_MissingArgument(String[][] RequiredArguments) : base("The called Api Function requires arguments: " + sJoin(RequiredArguments))
        {
        }

        /// <summary>
        /// Joins each group with " or " and the groups with ", "; for example, {{"a","b"},{"c"}}
        /// gives "a or b, c", and an empty outer array gives an empty string.
        /// </summary>
        public static String sJoin(String[][] RequiredArguments)
        {
            List<String> requirements = new List<String>();
            foreach (String[] alternatives in RequiredArguments)
            {
                requirements.Add(string.Join(" or ", alternatives));
            }
            return string.Join(", ", requirements.ToArray());
        }
    }
}
