/*
 * Sender or receiver role; Unknown is zero, the default of unset fields.
 */
namespace System.Net.HomeMatic
{
    public enum Direction
    {
        Unknown,
        Sender,
        Receiver
    }
}
