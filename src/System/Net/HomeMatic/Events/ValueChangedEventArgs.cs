/*
 * Carries a data point together with its old and new values for a value-change event; all three
 * are read-only after construction.
 */
using System.Net.HomeMatic;

namespace System.Net.HomeMatic.Events
{
    public class ValueChangedEventArgs : EventArgs
    {
        private HMDataPoint _dataPoint;
        private Object _newValue;
        private Object _oldValue;

        /// <summary>
        /// Takes the old value before the new one.
        /// </summary>
        public ValueChangedEventArgs(HMDataPoint dp, Object Old, Object New)
        {
            _dataPoint = dp;
            _newValue = New;
            _oldValue = Old;
        }

        public HMDataPoint DataPoint { get { return _dataPoint; } }
        public Object NewValue { get { return _newValue; } }
        public Object OldValue { get { return _oldValue; } }
    }
}
