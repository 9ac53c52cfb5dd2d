/*
 * Transmission mode; Unknown is zero, so it is the unset default.
 */
namespace System.Net.HomeMatic
{
    public enum TransmissionMode
    {
        Unknown,
        Default,
        AES
    }
}
