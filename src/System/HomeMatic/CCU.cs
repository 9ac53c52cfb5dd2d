/*
 * Displays the link to a central unit as one of three images and owns the QuariRia connection that
 * bound controls read through Api. Setting URL calls Init, which creates a QuariRia for the
 * address and asks it for the Version method. A non-null reply is stored as Version and switches
 * the control to the active image; any other outcome shows the inactive image. SetState records
 * which image to show and invalidates the control, and the Paint handler stretches that image over
 * the whole control.
 */
using System.Drawing;
using System.IO;
using System.Net.HomeMatic;
using System.Windows.Forms;
using System.Xml;

namespace System.HomeMatic
{
    /// <summary>
    /// Shows the connection state to the central unit as an image and holds the QuariRia shared by the
    /// elements bound to it.
    /// </summary>
    public class CCU : UserControl
    {
        /// <summary>
        /// Selects which of the three ImageList entries the Paint handler draws; Loading is set
        /// only inside Init and is replaced before Init returns.
        /// </summary>
        private enum ImageState { Active, Inactive, Loading }

        private String _url;

        /// <summary>
        /// Stays set when the version request returns null, so Api can be non-null while Connection
        /// reports Disconnected; it is null only when URL is null or empty.
        /// </summary>
        private QuariRia _api;
        private String _version;
        private ImageState state;
        private Rectangle rectSrc;
        private ImageList ImageList;
        public enum ConnectionState
        {
            Disconnected,
            Connected,
            Connecting
        }
        private Boolean bInit = false;
        private ConnectionState _connectionState = ConnectionState.Disconnected;
        /// <summary>
        /// Tells the Paint handler to recompute rectSrc from the image size; SetState raises it
        /// whenever the shown image changes.
        /// </summary>
        private Boolean bCalcSize = true;
        private System.ComponentModel.IContainer components = null;

        public ConnectionState Connection { get { return _connectionState; } }

        /// <summary>
        /// Init runs here with URL still null, so a new control ends in the inactive image and
        /// Disconnected state until URL is assigned.
        /// </summary>
        public CCU() : base()
        {
            InitializeComponent();
            SetState(ImageState.Loading);
            this.Paint += CCU_Paint;
            Init();
        }
        /// <summary>
        /// Invalidates only on an actual change, so repeated calls with the same state cause no
        /// repaint.
        /// </summary>
        private void SetState(ImageState img)
        {
            if (state != img)
            {
                bCalcSize = true;
                state = img;
                Invalidate();
            }

        }

        public QuariRia Api { get { return _api; } }

        /// <summary>
        /// rectSrc covers the whole image and rectDest the whole control, so the image is stretched
        /// to fit; for example, a 32×32 image on the default 64×64 control is drawn at double
        /// scale.
        /// </summary>
        private void CCU_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(Color.Transparent);
            Image img;
            switch (state)
            {
                case ImageState.Active:
                img = ImageList.Images["active"];
                    break;
                case ImageState.Inactive:
                    img = ImageList.Images["inactive"];
                    break;
                default:
                    img = ImageList.Images["loading"];
                    break;
            }
            if (bCalcSize)
            {
                rectSrc = new Rectangle(new Point(0, 0), img.Size);
            }
            Rectangle rectDest = new Rectangle(new Point(0, 0), this.Size);
            e.Graphics.DrawImage(img, rectDest, rectSrc, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Reconnects only when the address differs; assigning the current value again does not
        /// re-run Init, so a failed connection to an unchanged URL is not retried by reassignment.
        /// </summary>
        public String URL
        {
            get { return _url; }
            set
            {
                if (_url != value)
                {
                    _url = value;
                    Init();
                }
            }
        }
        public String Version { get { return _version; } }

        private void DebugWrite(String file, String text)
        {
            const String sDir = "d:\\";
            if (File.Exists(sDir + file)) File.Delete(sDir + file);
            File.WriteAllText(sDir + file, text);
        }

        /// <summary>
        /// Runs synchronously on the caller's thread, so the Connecting state lasts only until the
        /// version request returns; Connection and the image always end as Connected with Active or
        /// Disconnected with Inactive.
        /// </summary>
        private void Init()
        {
            bInit = false;
            _api = null;
            _version = null;
            SetState(ImageState.Loading);
            _connectionState = ConnectionState.Connecting;
            if (!String.IsNullOrEmpty(_url))
            {
                _api = new QuariRia(_url);
                if (_api != null)
                {
                    // The version reply is the only connection test; a null reply falls through to
                    // the inactive branch below.
                    XmlNode reply = _api.GetApiData(ApiMethode.Version);
                    if (reply != null)
                    {
                        _version = reply.InnerText;
                        bInit = true;
                        SetState(ImageState.Active);
                        _connectionState = ConnectionState.Connected;
                        return;
                    }
                }
            }
            SetState(ImageState.Inactive);
            _connectionState = ConnectionState.Disconnected;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The key names given to image indices 0, 1 and 2 must match the strings the Paint handler
        /// looks up.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CCU));
            this.ImageList = new ImageList(this.components);
            this.SuspendLayout();
            // 
            // ImageList
            // 
            this.ImageList.ImageStream = ((ImageListStreamer)(resources.GetObject("ImageList.ImageStream")));
            this.ImageList.TransparentColor = Color.Transparent;
            this.ImageList.Images.SetKeyName(0, "active");
            this.ImageList.Images.SetKeyName(1, "inactive");
            this.ImageList.Images.SetKeyName(2, "loading");
            // 
            // CCU
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = Color.Black;
            this.BackgroundImageLayout = ImageLayout.Zoom;
            this.Name = "CCU";
            this.Size = new Size(64, 64);
            this.ResumeLayout(false);
        }
    }
}
