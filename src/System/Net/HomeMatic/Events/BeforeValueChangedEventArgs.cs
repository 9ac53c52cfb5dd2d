/*
 * Adds an Accept flag, true by default, to the value-change data, so that a handler can set it to
 * false.
 */
namespace System.Net.HomeMatic.Events
{
    public class BeforeValueChangedEventArgs : ValueChangedEventArgs
    {
        private Boolean bAccept = true;

        public BeforeValueChangedEventArgs(HMDataPoint dp, Object Old, Object New) : base(dp, Old, New)
        {
        }

        public Boolean Accept { get { return bAccept; } set { bAccept = value; } }
    }
}
