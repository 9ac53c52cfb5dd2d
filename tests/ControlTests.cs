/*
 * Checks the WinForms side: the CCU control connecting and disconnecting through its URL, how a
 * BasisElement subclass draws when unbound or bound to a channel, its click, read-only and
 * rotation rules, its update timer, and the channel editor. Each test gets its own test unit from
 * the StandIn base. TestElement supplies the drawing and state hooks and counts their calls.
 * PaintsAfter shows a control on a visible form and pumps messages so that the repaints caused by
 * a change can be counted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.HomeMatic;
using System.HomeMatic.Controls.EditorWindows;
using System.Linq;
using System.Net.HomeMatic;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xunit;

namespace Tests
{
    public class ControlTests : StandIn
    {
        /// <summary>
        /// Opaque pure red, the frame colour expected on an unbound element.
        /// </summary>
        private static bool IsRed(Color c) => c.R == 255 && c.G == 0 && c.B == 0 && c.A == 255;

        private CCU Connected()
        {
            var ccu = new CCU();
            ccu.URL = Url;
            return ccu;
        }

        /// <summary>
        /// Counts the paints of a shown control that follow the given change.
        /// </summary>
        private static int PaintsAfter(Control control, Action change)
        {
            int paints = 0;
            using (var form = new Form { Visible = true })
            {
                form.Controls.Add(control);
                Application.DoEvents();
                // Messages are pumped once before the handler is attached, so paints from first
                // showing are not counted, and once after the change, so the invalidation it
                // causes gets painted.
                control.Paint += (s, e) => paints++;
                change();
                Application.DoEvents();
                // Removed before the form is disposed, because disposing a form disposes its child
                // controls and the control is checked afterwards.
                form.Controls.Remove(control);
            }
            return paints;
        }

        [Fact]
        public void CcuConnectsThroughItsUrl()
        {
            var ccu = new CCU();
            // A new CCU without a URL is Disconnected; setting the URL is expected to connect it
            // and repaint it.
            Assert.Equal(CCU.ConnectionState.Disconnected, ccu.Connection);
            Assert.NotEqual(0, PaintsAfter(ccu, () => ccu.URL = Url));
            Assert.Equal(CCU.ConnectionState.Connected, ccu.Connection);
            Assert.Equal("1.15", ccu.Version);
            Assert.Equal(new[] { 1000, 2000 }, ccu.Api.Devices.Select(d => d.IseID).OrderBy(i => i));
            // Clearing the URL drops the Api and the version as well as the connection.
            ccu.URL = "";
            Assert.Equal(CCU.ConnectionState.Disconnected, ccu.Connection);
            Assert.Null(ccu.Api);
            Assert.Null(ccu.Version);
        }

        [Fact]
        public void UnboundElementShowsItsErrorImageOrARedFrame()
        {
            var element = new TestElement();
            // Unbound, the element is expected to draw a red frame at its edges, seen at (2,50)
            // and (50,97) in the 100 by 100 bitmap, and to leave the inside at (50,30) not red.
            Bitmap frame = element.Render();
            Assert.True(IsRed(frame.GetPixel(2, 50)));
            Assert.True(IsRed(frame.GetPixel(50, 97)));
            Assert.False(IsRed(frame.GetPixel(50, 30)));

            var error = new Bitmap(10, 10);
            using (Graphics g = Graphics.FromImage(error)) g.Clear(Color.Blue);
            // With an error image set, the inside shows it in blue, and DrawImages is still never
            // called because no channel is bound.
            element.Image_Error = error;
            Assert.Equal(Color.Blue.ToArgb(), element.Render().GetPixel(50, 30).ToArgb());
            Assert.Equal(0, element.ImagesDrawn);
        }

        [Fact]
        public void BoundElementDrawsTheCallersImageAndTexts()
        {
            var element = new TestElement { CCU_Station = Connected() };
            // Binding channel 1010 through a connected CCU fills in Channel, Device 1000 and the
            // device's Info, and causes a repaint.
            int paints = PaintsAfter(element, () => element.Channel_IseID = 1010);
            Assert.NotEqual(0, paints);
            Assert.Equal(1010, element.Channel.IseID);
            Assert.Equal(1000, element.Device.IseID);
            Assert.True(element.Info.LowBattery);

            Bitmap bmp = element.Render();
            Assert.Equal(TestElement.ImageColor.ToArgb(), bmp.GetPixel(50, 30).ToArgb());
            // Each paint on screen, plus this Render, calls DrawImages and DrawTexts once each,
            // hence paints + 1.
            Assert.Equal(paints + 1, element.ImagesDrawn);
            Assert.Equal(paints + 1, element.TextsDrawn);

            // Id 0 unbinds the element, clearing both Channel and Device.
            element.Channel_IseID = 0;
            Assert.Null(element.Channel);
            Assert.Null(element.Device);
        }

        [Fact]
        public void ClickTogglesReadOnlyIgnoresValueAndRotationFolds()
        {
            var element = new TestElement();
            // A click is expected to call ToggleState once.
            element.ClickOnce();
            Assert.Equal(1, element.Toggles);

            // While read-only, the write is expected to be ignored, so only the second write
            // reaches SetState and Sets ends at 1.
            element.ReadOnly = true;
            element.Value = true;
            Assert.False(element.Value);
            element.ReadOnly = false;
            element.Value = true;
            Assert.True(element.Value);
            Assert.Equal(1, element.Sets);

            // Rotation folds into 0 to 359: -90 becomes 270, and 725 becomes 725 - 720 = 5.
            element.Rotation = -90;
            Assert.Equal(270, element.Rotation);
            element.Rotation = 725;
            Assert.Equal(5, element.Rotation);
        }

        [Fact]
        public void TimerUpdatesTheStateUntilTheElementIsDisposed()
        {
            var element = new TestElement();
            // The update interval is 50 ms, so about six updates fit in 300 ms; asking for more
            // than two allows for timer delay.
            Thread.Sleep(300);
            Assert.True(element.Updates > 2);

            element.Dispose();
            // The first wait lets an update already due finish; after that the count must stay
            // still for 300 ms.
            Thread.Sleep(100);
            int updates = element.Updates;
            Thread.Sleep(300);
            Assert.Equal(updates, element.Updates);
        }

        [Fact]
        public void ChannelEditorBindsThePickedChannel()
        {
            var editor = new Channel_Type_Editor();
            var element = new TestElement { CCU_Station = Connected() };
            var designer = new Designer { Instance = element, Pick = "Licht Kueche (1020)" };
            // Designer acts as both context and service, so the editor finds the element and shows
            // its dialog through it.
            Assert.Equal(System.Drawing.Design.UITypeEditorEditStyle.Modal, editor.GetEditStyle(designer));

            // The pick matches the row text the editor builds from the channel's name and id.
            var picked = (HMChannel)editor.EditValue(designer, designer, null);
            Assert.Equal(1020, picked.IseID);
            Assert.Equal(1020, element.Channel_IseID);
            Assert.Same(picked, element.Channel);

            // Cancel returns the value passed in and leaves the binding as it was; Shown counts
            // both dialogs.
            designer.Pick = null;
            Assert.Same(picked, editor.EditValue(designer, designer, picked));
            Assert.Equal(1020, element.Channel_IseID);
            Assert.Equal(2, designer.Shown);

            // An element without a CCU returns the old value before any dialog, so Shown stays 2.
            designer.Instance = new TestElement();
            Assert.Equal("old", editor.EditValue(designer, designer, "old"));
            Assert.Equal(2, designer.Shown);
        }

        /// <summary>
        /// The designer's part: picks a listed channel and answers OK, or answers Cancel.
        /// </summary>
        private class Designer : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            public object Instance { get; set; }
            public string Pick;
            public int Shown;

            public DialogResult ShowDialog(Form dialog)
            {
                Shown++;
                if (Pick == null) return DialogResult.Cancel;
                ListBox list = dialog.Controls.OfType<ListBox>().Single();
                // A pick not in the list gives index -1, which the editor treats as no selection.
                list.SelectedIndex = list.Items.IndexOf(Pick);
                return DialogResult.OK;
            }

            /// <summary>
            /// The editor reaches only Instance and this service; other services give null, and the
            /// members below do nothing.
            /// </summary>
            public object GetService(Type serviceType) => serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            public IContainer Container => null;
            public PropertyDescriptor PropertyDescriptor => null;
            public void OnComponentChanged() { }
            public bool OnComponentChanging() => true;
            public void CloseDropDown() { }
            public void DropDownControl(Control control) { }
        }
    }
}
