/*
 * Favorite list read from XML: all behaviour comes from HMChannelList, and it adds no values to
 * its text form.
 */
using System.Xml;

namespace System.Net.HomeMatic
{
    #region HMFavorites

    public class HMFavorite : HMChannelList
    {
        public HMFavorite(QuariRia Api) : base(Api)
        {
        }

        public HMFavorite(QuariRia Api, XmlNode Data) :
            base(Api, Data)
        {
        }

        protected override string GetClassName()
        {
            return "HMFavorite";
        }

        protected override string ValuesToString()
        {
            return "";
        }
    }

    #endregion
}
