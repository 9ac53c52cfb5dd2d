/*
 * Holds a version string behind a read-only Version property.
 */
namespace System.Net.HomeMatic//<version>1.15.6.20241</version>
{
    public class HMVersion
    {
        private String _version;
        public String Version { get { return _version; } }

        public HMVersion()
        {
        }
    }
}
