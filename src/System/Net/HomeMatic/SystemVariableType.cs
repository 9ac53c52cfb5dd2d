/*
 * Kind of a system variable; Unknown, zero, is the unset default.
 */
namespace System.Net.HomeMatic
{
    public enum SystemVariableType
    {
        Unknown,
        Logic,
        Numeric,
        Alert,
        ValueList,
        String
    }
}
