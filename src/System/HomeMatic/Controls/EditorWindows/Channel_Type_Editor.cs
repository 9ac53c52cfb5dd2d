/*
 * Opens a modal list of the channels known to the element's CCU. On OK with a row selected, it
 * writes the chosen channel's IseID into the element and returns the channel. The CCU and the id
 * are reached by reflection on properties named CCU_Station and Channel_IseID, so an element of
 * any class with those properties can use it. Without a CCU, a loaded Api or the editor service,
 * or on Cancel, the value passed in comes back unchanged.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Net.HomeMatic;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace System.HomeMatic.Controls.EditorWindows
{
    /// <summary>
    /// Lets the property grid pick the channel of an element from the channels of its CCU.
    /// </summary>
    public class Channel_Type_Editor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The element is generic, so its CCU and channel id are reached through its properties.
            object element = context?.Instance;
            CCU ccu = element?.GetType().GetProperty("CCU_Station")?.GetValue(element) as CCU;
            var service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (ccu == null || ccu.Api == null || service == null) return value;

            HMChannel[] channels = ccu.Api.Channels;
            using (Form form = new Form())
            {
                ListBox list = new ListBox { Dock = DockStyle.Fill };
                // Rows follow the order of the channels array, so the list's selected index picks
                // the matching channel from that same array below.
                foreach (HMChannel ch in channels) list.Items.Add(ch.Name + " (" + ch.IseID + ")");
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
                Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
                buttons.Controls.AddRange(new Control[] { ok, cancel });
                form.Controls.AddRange(new Control[] { list, buttons });
                form.Text = "Channel";
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                // OK with no row selected also returns the old value and leaves the element as it
                // was.
                if (service.ShowDialog(form) == DialogResult.OK && list.SelectedIndex >= 0)
                {
                    HMChannel channel = channels[list.SelectedIndex];
                    element.GetType().GetProperty("Channel_IseID").SetValue(element, channel.IseID);
                    return channel;
                }
            }
            return value;
        }
    }
}
