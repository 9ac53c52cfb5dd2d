/*
 * Provides the shared base for controls that show and switch one channel of the central unit,
 * generic over the subclass's state type. A control binds through CCU_Station and Channel_IseID;
 * each setter looks the channel up through the CCU's QuariRia, caches the channel and its device,
 * refreshes the state and repaints. A System.Timers timer calls UpdateState periodically, and a
 * click calls ToggleState. Painting draws the subclass images only when the CCU, channel, device
 * and ise id are all present, and the error image otherwise. It then labels the first missing
 * piece or lets the subclass draw its texts.
 */
using System.ComponentModel;
using System.Drawing;
using System.Net.HomeMatic;
using System.Net.HomeMatic.Events;
using System.Timers;
using System.Windows.Forms;
using System.HomeMatic;
using System.Drawing.Design;
using System.HomeMatic.Controls.EditorWindows;
using Timer = System.Timers.Timer;

namespace System.HomeMatic.Controls
{
    /// <summary>
    /// Subclasses supply drawing, reading and writing of state, the read-only test and the polling
    /// interval; stateEnum is the type stored in _state and exposed through Value.
    /// </summary>
    public abstract class BasisElement<stateEnum> : UserControl
    {
        protected CCU _ccu;
        protected ValueType _valueType;
        private Timer tmr;

        protected stateEnum _state;

        /// <summary>
        /// When GetChannel returns null the previous _device is kept, but Paint checks _channel
        /// first, so the missing channel is still reported. Clearing the CCU, or having no ise id,
        /// clears both caches.
        /// </summary>
        public CCU CCU_Station
        {
            get => _ccu;
            set
            {
                _ccu = value;
                if (_ccu != null && _ccu.Api != null && _channelIseID != 0)
                {
                    _channel = _ccu.Api.GetChannel(_channelIseID);
                    if (_channel != null)
                    {
                        _device = _channel.Device;
                    }                    
                }
                else
                {
                    _channel = null;
                    _device = null;
                }
                if (bApi) UpdateState();
                Invalidate();
            }
        }
        /// <summary>
        /// True once a CCU with a QuariRia is bound; CCU.Api can be non-null even while that CCU is
        /// disconnected.
        /// </summary>
        protected Boolean bApi { get => _ccu != null && _ccu.Api != null; }


        protected Rectangle _imageRectangle;
        private Boolean _calculateImageRectangle = true;
        /// <summary>
        /// Target area for images, kept equal to ClientRectangle by the Resize handler.
        /// </summary>
        private Rectangle _drawingRectangle;

        protected Image _imageError;

        protected HMDevice _device;
        protected HMChannel _channel;

        protected float _rotate = 0;
        /// <summary>
        /// Normalizes the angle into the range 0 to below 360: -90 becomes 270, and 450 becomes 90
        /// through the modulo.
        /// </summary>
        public float Rotation
        {
            get => _rotate;
            set
            {
                float f = value;
                while (f < 0) f += 360;
                _rotate = f % 360;
            }
        }

        protected Boolean bMouseOver = false;
        
        /// <summary>
        /// Zero means no channel is chosen; every lookup and the image branch of Paint require a
        /// non-zero value.
        /// </summary>
        protected int _channelIseID = 0;

        /// <summary>
        /// DefaultUpdateInterval and UpdateState are virtual calls made here, so subclass overrides
        /// run before the subclass constructor body and with no CCU bound; they must cope with
        /// unset fields.
        /// </summary>
        protected BasisElement()
        {
            _drawingRectangle = ClientRectangle;
            Resize += BasisElement_Resize;
            Paint += BasisElement_Paint;

            MouseEnter += BasisElement_MouseEnter;
            MouseLeave += BasisElement_MouseLeave;
            Click += BasisElement_Click;

            setUpdateTimer(DefaultUpdateInterval());
            UpdateState();
        }

        /// <summary>
        /// Interval in milliseconds; setting it routes through setUpdateTimer, so zero or below
        /// removes the timer.
        /// </summary>
        double UpdateInterval { get => tmr.Interval; set => setUpdateTimer(value);}

        /// <summary>
        /// Values above int.MaxValue are clamped to int.MaxValue milliseconds, about 24.8 days,
        /// which is the largest interval System.Timers.Timer accepts; for example, 3e9 becomes
        /// 2147483647. An existing timer only has its Interval changed, so Elapsed is subscribed
        /// once.
        /// </summary>
        private void setUpdateTimer(double value)
        {
            // A value of zero or below stops and releases an existing timer.
            if (value <= 0) { tmr?.Dispose(); tmr = null; }
            else if (value > int.MaxValue)
            {
                if (tmr == null)
                {
                    tmr = new Timer(int.MaxValue);
                    tmr.AutoReset = true;
                    tmr.Enabled = true;
                    tmr.Elapsed += Tmr_Elapsed;
                    tmr.Start();
                }
                else tmr.Interval = int.MaxValue;
            }
            else
            {
                if (tmr == null)
                {
                    tmr = new Timer(value);
                    tmr.AutoReset = true;
                    tmr.Enabled = true;
                    tmr.Elapsed += Tmr_Elapsed;
                    tmr.Start();
                }
                else tmr.Interval = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Stops and disposes the polling timer before base disposal so that no further
            // UpdateState calls arrive.
            if (disposing) setUpdateTimer(0);
            base.Dispose(disposing);
        }

        /// <summary>
        /// No SynchronizingObject is set, so Elapsed, and with it UpdateState, runs on a
        /// thread-pool thread rather than the UI thread.
        /// </summary>
        private void Tmr_Elapsed(object sender, ElapsedEventArgs e)
        {
            UpdateState();
        }

        /// <summary>
        /// Every click toggles; whether a read-only control ignores the click is left to the
        /// subclass's ToggleState.
        /// </summary>
        private void BasisElement_Click(object sender, EventArgs e)
        {
            ToggleState();
        }
        private void BasisElement_MouseLeave(object sender, EventArgs e)
        {
            bMouseOver = false;
            Invalidate();
        }
        private void BasisElement_MouseEnter(object sender, EventArgs e)
        {
            bMouseOver = true;
            Invalidate();
        }
        private void BasisElement_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(Color.Transparent);
            if (_ccu != null && _device != null && _channel != null && _channelIseID != 0)
            {
                DrawImages(e.Graphics);
            }
            else
            {
                DrawImage(e.Graphics, Image_Error);
            }

            // Rotation is applied after the images are drawn, so it affects only the texts written
            // afterwards, turning them around the control's top-left corner.
            if (_rotate != 0)
            {
                e.Graphics.RotateTransform(_rotate);
            }

            // The labels below are checked in order and only the first missing piece is named. For
            // example, with a connected CCU and Channel_IseID 0 the text is "Ise ID", centred
            // horizontally and 10 pixels above the bottom edge.
            if (_ccu == null)
            {
                SizeF tSize = e.Graphics.MeasureString("CCU", Font);
                WriteText(e.Graphics, "CCU", (Width - tSize.Width) / 2, Height - 10 - tSize.Height);
            }
            else if (_ccu.Api == null)
            {
                SizeF tSize = e.Graphics.MeasureString("API", Font);
                WriteText(e.Graphics, "API", (Width - tSize.Width) / 2, Height - 10 - tSize.Height);
            }
            else if(Channel_IseID == 0)
            {
                SizeF tSize = e.Graphics.MeasureString("Ise ID", Font);
                WriteText(e.Graphics, "Ise ID", (Width - tSize.Width) / 2, Height - 10 - tSize.Height);
            }
            else if(_channel == null)
            {
                SizeF tSize = e.Graphics.MeasureString("Channel", Font);
                WriteText(e.Graphics, "Channel", (Width - tSize.Width) / 2, Height - 10 - tSize.Height);
            }
            else if (_device == null)
            {
                SizeF tSize = e.Graphics.MeasureString("Device", Font);
                WriteText(e.Graphics, "Device", (Width - tSize.Width) / 2, Height - 10 - tSize.Height);
            }
            else
            {
                DrawTexts(e.Graphics);
            }
        }

        protected abstract void DrawTexts(Graphics g);
        /// <summary>
        /// A null image draws a 5-pixel red frame along all four edges of the drawing area instead;
        /// otherwise the whole image is scaled into that area.
        /// </summary>
        protected void DrawImage(Graphics g, Image img)
        {
            if (img == null)
            {
                g.FillRectangle(Brushes.Red, _drawingRectangle.X, _drawingRectangle.Y, 5, _drawingRectangle.Height);
                g.FillRectangle(Brushes.Red, _drawingRectangle.X, _drawingRectangle.Y, _drawingRectangle.Width, 5);
                g.FillRectangle(Brushes.Red, _drawingRectangle.X, _drawingRectangle.Y + _drawingRectangle.Height - 5, _drawingRectangle.Width, 5);
                g.FillRectangle(Brushes.Red, _drawingRectangle.X + _drawingRectangle.Width - 5, _drawingRectangle.Y, 5, _drawingRectangle.Height);
            }
            else
            {
                UpdateImageRectangle(img);
                g.DrawImage(img, _drawingRectangle, _imageRectangle, GraphicsUnit.Pixel);
            }
        }
        protected abstract void DrawImages(Graphics g);

        /// <summary>
        /// The text is first drawn ten times at offsets of one or two pixels, mostly toward the
        /// lower right, in black, or in white when ForeColor brightness is below 0.35. It is then
        /// drawn once in ForeColor at (x, y), which gives an outline and a shadow. Navy, for
        /// example, has brightness 0.25 and gets a white outline. The temporary font is created and
        /// disposed on each call.
        /// </summary>
        protected void WriteText(Graphics g, String Text, float FontSize, FontStyle Style, float x, float y)
        {
            Brush bgBrush = Brushes.Black;
            if (ForeColor.GetBrightness() < .35)
            {
                bgBrush = Brushes.White;
            }
            System.Drawing.Font font = new System.Drawing.Font(this.Font.FontFamily, FontSize, Style);
            g.DrawString(Text, font, bgBrush, x, y - 1);
            g.DrawString(Text, font, bgBrush, x - 1, y);
            g.DrawString(Text, font, bgBrush, x + 1, y + 1);
            
            g.DrawString(Text, font, bgBrush, x + 1, y);
            g.DrawString(Text, font, bgBrush, x, y + 1);
            g.DrawString(Text, font, bgBrush, x + 1, y - 1);
            g.DrawString(Text, font, bgBrush, x - 1, y + 1);

            g.DrawString(Text, font, bgBrush, x + 2, y + 2);
            g.DrawString(Text, font, bgBrush, x + 2, y + 1);
            g.DrawString(Text, font, bgBrush, x + 1, y + 2);

            using (Brush fgBrush = new SolidBrush(ForeColor)) g.DrawString(Text, font, fgBrush, x, y);
            font.Dispose();
        }
        /// <summary>
        /// Draws the same outlined text as the overload above, using the regular style of a font of
        /// the given size.
        /// </summary>
        protected void WriteText(Graphics g, String Text, float FontSize, float x, float y)
        {
            Brush bgBrush = Brushes.Black;
            if (ForeColor.GetBrightness() < .35)
            {
                bgBrush = Brushes.White;
            }
            System.Drawing.Font font = new System.Drawing.Font(this.Font.FontFamily, FontSize);
            g.DrawString(Text, font, bgBrush, x, y - 1);
            g.DrawString(Text, font, bgBrush, x - 1, y);
            g.DrawString(Text, font, bgBrush, x + 1, y + 1);

            g.DrawString(Text, font, bgBrush, x + 1, y);
            g.DrawString(Text, font, bgBrush, x, y + 1);
            g.DrawString(Text, font, bgBrush, x + 1, y - 1);
            g.DrawString(Text, font, bgBrush, x - 1, y + 1);

            g.DrawString(Text, font, bgBrush, x + 2, y + 2);
            g.DrawString(Text, font, bgBrush, x + 2, y + 1);
            g.DrawString(Text, font, bgBrush, x + 1, y + 2);

            using (Brush fgBrush = new SolidBrush(ForeColor)) g.DrawString(Text, font, fgBrush, x, y);
            font.Dispose();
        }
        /// <summary>
        /// Draws the same outlined text using the control's own Font, so no font is created or
        /// disposed.
        /// </summary>
        protected void WriteText(Graphics g, String Text, float x, float y)
        {
            Brush bgBrush = Brushes.Black;
            if (ForeColor.GetBrightness() < .35)
            {
                bgBrush = Brushes.White;
            }
            g.DrawString(Text, Font, bgBrush, x, y - 1);
            g.DrawString(Text, Font, bgBrush, x - 1, y);
            g.DrawString(Text, Font, bgBrush, x + 1, y + 1);

            g.DrawString(Text, Font, bgBrush, x + 1, y);
            g.DrawString(Text, Font, bgBrush, x, y + 1);
            g.DrawString(Text, Font, bgBrush, x + 1, y - 1);
            g.DrawString(Text, Font, bgBrush, x - 1, y + 1);

            g.DrawString(Text, Font, bgBrush, x + 2, y + 2);
            g.DrawString(Text, Font, bgBrush, x + 2, y + 1);
            g.DrawString(Text, Font, bgBrush, x + 1, y + 2);

            using (Brush fgBrush = new SolidBrush(ForeColor)) g.DrawString(Text, Font, fgBrush, x, y);
        }
        /// <summary>
        /// Draws the same outlined text with a font supplied by the caller, which this method does
        /// not dispose.
        /// </summary>
        protected void WriteText(Graphics g, String Text, Font Font, float x, float y)
        {
            Brush bgBrush = Brushes.Black;
            if (ForeColor.GetBrightness() < .35)
            {
                bgBrush = Brushes.White;
            }
            g.DrawString(Text, Font, bgBrush, x, y - 1);
            g.DrawString(Text, Font, bgBrush, x - 1, y);
            g.DrawString(Text, Font, bgBrush, x + 1, y + 1);

            g.DrawString(Text, Font, bgBrush, x + 1, y);
            g.DrawString(Text, Font, bgBrush, x, y + 1);
            g.DrawString(Text, Font, bgBrush, x + 1, y - 1);
            g.DrawString(Text, Font, bgBrush, x - 1, y + 1);

            g.DrawString(Text, Font, bgBrush, x + 2, y + 2);
            g.DrawString(Text, Font, bgBrush, x + 2, y + 1);
            g.DrawString(Text, Font, bgBrush, x + 1, y + 2);

            using (Brush fgBrush = new SolidBrush(ForeColor)) g.DrawString(Text, Font, fgBrush, x, y);
        }

        private void BasisElement_Resize(object sender, EventArgs e)
        {
            _drawingRectangle = ClientRectangle;
            Invalidate();
        }

        public Image Image_Error
        {
            get => _imageError;
            set => _imageError = value;
        }

        /// <summary>
        /// Sets the source rectangle to the whole image, so DrawImage scales all of it into the
        /// drawing area.
        /// </summary>
        protected void UpdateImageRectangle(Image img)
        {
            if (_calculateImageRectangle)
            {
                _imageRectangle = new Rectangle(new Point(0, 0), img.Size);
            }
        }

        /// <summary>
        /// The getter returns the cached _state without querying. The setter does nothing when
        /// IsReadOnly is true; otherwise it writes through SetState, ignores that call's result and
        /// re-reads with UpdateState.
        /// </summary>
        public stateEnum Value
        {
            get => _state; set
            {
                if (!IsReadOnly())
                {
                    SetState(value);
                    UpdateState();
                }
            }
        }

        protected abstract Boolean IsReadOnly();

        public abstract Boolean SetState(stateEnum NewState);
        public abstract Boolean ToggleState();
        public abstract void UpdateState();

        /// <summary>
        /// Setting this and CCU_Station in either order ends with a lookup, because each setter
        /// looks the channel up once the other is present; assigning 0 clears the cached channel
        /// and device.
        /// </summary>
        public int Channel_IseID
        {
            get => _channelIseID;
            set
            {
                _channelIseID = value;
                if (_ccu != null && _ccu.Api != null && value != 0)
                {
                    _channel = _ccu.Api.GetChannel(value);
                    if (_channel != null)
                    {
                        _device = _channel.Device;
                    }
                }
                else
                {
                    _channel = null;
                    _device = null;
                }
                if (bApi) UpdateState();
                Invalidate();
            }
        }
        [Editor(typeof(Channel_Type_Editor), typeof(UITypeEditor))]
        public HMChannel Channel => _channel;
        public HMDevice Device => _device;
        public DeviceInfo Info
        {
            get
            {
                // Without a device this returns default(DeviceInfo), with every flag false.
                if (_device == null) return default(DeviceInfo);
                return _device.Info;
            }
        }
        /// <summary>
        /// Polling period in milliseconds, read once by the constructor; zero or below creates no
        /// timer.
        /// </summary>
        protected abstract double DefaultUpdateInterval();
    }
}
