/*
 * Exception whose message names a data point and its data type and reports it as read only.
 */
namespace System.Net.HomeMatic.Exceptions
{
    public class Exception_CantSetDataPoint : Exception
    {
        public Exception_CantSetDataPoint(HMDataPoint DataPoint) : base("The DataPoint (" + DataPoint.Name + " of type " +
            DataPoint.DataType.ToString() + ") is read only")
        {
        }
    }
}
