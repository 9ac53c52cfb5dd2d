/*
 * Shows a CCU control for the given URL beside one switch bound to the given channel; the title is
 * set once, from the connection state and version right after the URL is assigned.
 */
using System.Drawing;
using System.HomeMatic;
using System.Windows.Forms;

namespace Example
{
    public class ExampleForm : Form
    {
        public ExampleForm(string url, int channelIseID)
        {
            var ccu = new CCU { Location = new Point(8, 8) };
            ccu.URL = url;
            var light = new Switch { Location = new Point(80, 8), Size = new Size(160, 64), CCU_Station = ccu, Channel_IseID = channelIseID };
            Controls.Add(ccu);
            Controls.Add(light);
            ClientSize = new Size(248, 80);
            Text = "CCU: " + ccu.Connection + " " + ccu.Version;
        }
    }
}
