/*
 * Shows a channel's boolean state as a solid gold or grey square with a caption. SetState writes
 * "true" or "false" to the channel, and UpdateState, run by a timer, reads it back into _state and
 * queues a repaint.
 */
using System;
using System.Drawing;
using System.HomeMatic.Controls;

namespace Example
{
    /// <summary>
    /// A switch channel: a yellow image when on, a grey one when off; a click toggles it.
    /// </summary>
    public class Switch : BasisElement<Boolean>
    {
        private readonly Bitmap _on = Plain(Color.Gold);
        private readonly Bitmap _off = Plain(Color.DimGray);

        public Switch()
        {
            Image_Error = Plain(Color.DarkRed);
        }

        private static Bitmap Plain(Color color)
        {
            var bmp = new Bitmap(16, 16);
            // The using block disposes the Graphics object, but the filled bitmap is returned and
            // kept.
            using (Graphics g = Graphics.FromImage(bmp)) g.Clear(color);
            return bmp;
        }

        protected override void DrawImages(Graphics g)
        {
            DrawImage(g, _state ? _on : _off);
        }

        protected override void DrawTexts(Graphics g)
        {
            WriteText(g, _channel.Name + ": " + (_state ? "on" : "off"), 4, 4);
        }

        protected override bool IsReadOnly() => false;

        protected override double DefaultUpdateInterval() => 2000;

        public override bool SetState(bool NewState)
        {
            // Without a bound channel nothing is written, and the false result reports that.
            if (_channel == null) return false;
            _channel.Value = NewState ? "true" : "false";
            return true;
        }

        public override bool ToggleState()
        {
            Value = !_state;
            return true;
        }

        public override void UpdateState()
        {
            if (_channel == null) return;
            // Only the exact string "true" counts as on, so "True" or "1" reads as off.
            _state = _channel.Value == "true";
            // The timer calls this on another thread: repaint on the UI thread.
            if (IsHandleCreated) BeginInvoke((Action)Invalidate);
        }
    }
}
