using System.Collections.Generic;

namespace System.Net.HomeMatic.Exceptions
{
    public class Exception_MissingArgument : Exception
    {
        public Exception_MissingArgument(String[] RequiredArguments) : base("The called Api Function requires arguments: " + string.Join(", ", RequiredArguments))
        {
        }
        /// <summary>
        /// Each inner array is a set of alternatives; e.g. {{"a","b"},{"c"}} gives "a or b, c".
        /// </summary>
        public Exception_MissingArgument(String[][] RequiredArguments) : base("The called Api Function requires arguments: " + sJoin(RequiredArguments))
        {
        }

        public static String sJoin(String[][] s2)
        {
            List<String> s = new List<String>();
            foreach (String[] s1 in s2)
            {
                s.Add(string.Join(" or ", s1));
            }
            return string.Join(", ", s.ToArray());
        }
    }
}
