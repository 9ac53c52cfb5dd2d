/*
 * Function list read from XML: a channel list from HMChannelList plus a description attribute,
 * which also forms the value part of its text form.
 */
using System.Xml;

namespace System.Net.HomeMatic
{
    #region HMFunction

    public class HMFunction : HMChannelList
    {
        private string _description;

        public HMFunction(QuariRia Api) : base(Api)
        {
        }

        public HMFunction(QuariRia Api, XmlNode Data) :
            base(Api, Data)
        {
            Init(Data);
        }

        protected void Init(XmlNode Data)
        {
            // Empty string when the attribute is missing; stays null with the Api-only
            // constructor.
            _description = Attr_String(Data, "description");
        }

        /// <summary>
        /// Beschreibung der Funktion
        /// </summary>
        public string Description
        {
            get { return _description; }
        }

        protected override string GetClassName()
        {
            return "HMFunction";
        }

        protected override string ValuesToString()
        {
            return _description;
        }
    }

    #endregion
}
