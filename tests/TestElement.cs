/*
 * Fills the drawing, read-only and state hooks of BasisElement<Boolean> with counters and draws an
 * 8 by 8 green image. Render and ClickOnce let tests paint and click without a window, and the 50
 * ms update interval keeps the timer tests short.
 */
using System;
using System.Drawing;
using System.HomeMatic.Controls;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// The caller's part of a channel element: a green image once bound, and counters of its calls.
    /// </summary>
    public class TestElement : BasisElement<Boolean>
    {
        public static readonly Color ImageColor = Color.FromArgb(255, 0, 128, 0);
        private readonly Bitmap _image = new Bitmap(8, 8);
        public bool ReadOnly;
        public int Toggles, Sets, Updates, ImagesDrawn, TextsDrawn;

        public TestElement()
        {
            using (Graphics g = Graphics.FromImage(_image)) g.Clear(ImageColor);
            Size = new Size(100, 100);
        }

        public Bitmap Render()
        {
            var bmp = new Bitmap(Width, Height);
            // OnPaint is called directly on a bitmap the size of the control, so what the base
            // draws can be read pixel by pixel.
            using (Graphics g = Graphics.FromImage(bmp)) OnPaint(new PaintEventArgs(g, ClientRectangle));
            return bmp;
        }

        public void ClickOnce() => OnClick(EventArgs.Empty);

        protected override void DrawImages(Graphics g)
        {
            ImagesDrawn++;
            DrawImage(g, _image);
        }

        protected override void DrawTexts(Graphics g) => TextsDrawn++;
        protected override bool IsReadOnly() => ReadOnly;
        protected override double DefaultUpdateInterval() => 50;
        /// <summary>
        /// Writes the base's _state directly, which the tests then read back through Value.
        /// </summary>
        public override bool SetState(bool NewState) { Sets++; _state = NewState; return true; }
        public override bool ToggleState() { Toggles++; return true; }
        public override void UpdateState() => Updates++;
    }
}
