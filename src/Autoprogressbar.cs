/*
 * A Windows Forms control draws a bar that moves toward a target value in steps instead of jumping
 * to it. Setting Val stores the target in destValue. A 1 ms timer then raises currentValue by one
 * per tick and repaints each time. The Paint handler turns currentValue and Max into a filled
 * width, a colour and an optional percent caption. Lowering Val skips the animation.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace AutoProgress
{
    /// <summary>
    /// Auto progress bar al cub!
    /// </summary>
    public class Autoprogressbar : UserControl
    {
        /// <summary>
        /// Owns timer1, so disposing this container in Dispose also disposes the timer and stops
        /// its ticks.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;
        private double maxVal = 100;
        /// <summary>
        /// The value being drawn; it trails destValue upward one unit per tick whatever Max is, so
        /// with Max 1000 a full bar takes about 1000 ticks.
        /// </summary>
        private double currentValue = 0;
        private double destValue = 0;
        private bool drawProgressCaption=true;
        private bool fixedProgressColor=false;
        private double ProgressBackColorPercentage = 0.25;

        public Autoprogressbar()
        {
            InitializeComponent();
            // Double buffering keeps the per-tick repaints from flickering, and ResizeRedraw
            // repaints on resize because the filled width depends on Width.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer1.Enabled = true;
            this.timer1.Interval = 1;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.Name = "Autoprogressbar";
            this.Size = new System.Drawing.Size(128, 16);
            this.Load += new System.EventHandler(this.Autoprogressbar_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Autoprogressbar_Paint);
        }

        public double Max
        {
            get
            {
                return maxVal;
            }
            set
            {
                maxVal = value;
                // currentValue is not clamped here; the next paint caps it at the new Max.
                this.Invalidate();
            }
        }

        public double BackColorPercentage
        {
            get
            {
                return ProgressBackColorPercentage;
            }
            set
            {
                ProgressBackColorPercentage = value;
                this.Invalidate();
            }
        }

        public bool ConstantProgressColor
        {
            get
            {
                return fixedProgressColor;
            }
            set
            {
                fixedProgressColor = value;
                this.Invalidate();
            }
        }

        public bool DrawPercentString
        {
            get 
            {
                return drawProgressCaption;
            }
            set 
            {
                drawProgressCaption = value; 
                this.Invalidate();
            }
        }


        public double Val
        {
            get
            {
                // Returns the target, not the value currently drawn.
                return destValue;
            }
            set
            {
                // Only increases animate; a lower value is shown at once.
                if (value < currentValue) currentValue = value;
                destValue = value;
                this.Invalidate();
            }
        }
        private void Autoprogressbar_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(SystemColors.Control);
            if (currentValue > maxVal) currentValue = maxVal;
            // Fraction of Max reached so far; with Max 200 and currentValue 50, p is 0.25, giving
            // 25 percent and a quarter of the width. A Max of zero draws an empty bar.
            double p = maxVal == 0 ? 0 : currentValue / maxVal;
            // Convert.ToInt32 rounds halves to even, so 12.5 percent shows as 12.
            int per = System.Convert.ToInt32(p * 100);
            int progressWidth = System.Convert.ToInt32(p * this.Width);
            int x = 2, y = 2, R, G, B;
            
            if (fixedProgressColor)
            {
                // Fixed mode darkens the Control colour by BackColorPercentage; the default 0.25
                // keeps a quarter of each channel, and values above 1 lighten it, each channel at most 255.
                R = Math.Min(255, System.Convert.ToInt32(SystemColors.Control.R * ProgressBackColorPercentage));
                G = Math.Min(255, System.Convert.ToInt32(SystemColors.Control.G * ProgressBackColorPercentage));
                B = Math.Min(255, System.Convert.ToInt32(SystemColors.Control.B * ProgressBackColorPercentage));
            }
            else
            {
                // Without a fixed colour each Highlight channel is scaled by p, so the bar is near
                // black when almost empty and full Highlight at 100 percent; at 50 percent each
                // channel is halved.
                R = System.Convert.ToInt32(SystemColors.Highlight.R * p);
                G = System.Convert.ToInt32(SystemColors.Highlight.G * p);
                B = System.Convert.ToInt32(SystemColors.Highlight.B * p);
            }
            // The fill is inset 2 pixels from the border on each side, so it is 4 pixels narrower
            // than progressWidth.
            int width = progressWidth - x * 2;
            using (System.Drawing.SolidBrush b = new SolidBrush(Color.FromArgb(R, G, B)))
                if (progressWidth > 0) e.Graphics.FillRectangle(b, x, y, width, this.Height - (y * 2));
            using (System.Drawing.Pen pen = new System.Drawing.Pen(SystemBrushes.ControlDarkDark))
                e.Graphics.DrawRectangle(pen, 0, 0, this.Width - 1, this.Height-1);
            if (drawProgressCaption)
            {
                float fs = System.Convert.ToSingle(this.Font.Size - 0.5);
                // The caption needs a fill wider than three font sizes and is hidden at 100
                // percent; with an 8 point font the fill must exceed 24 pixels, and the text
                // starts at width minus 25, near the fill's right end.
                if (width > this.Font.Size * 3 && per<100)
                    using (System.Drawing.Font font = new System.Drawing.Font(this.Font.Name, fs))
                        e.Graphics.DrawString(per.ToString() + "%", font, SystemBrushes.HighlightText, width - ((this.Font.Size * 3f) + 1), y-1);
            }

        }
        private void Autoprogressbar_Load(object sender, EventArgs e)
        {

        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (currentValue < destValue)
            {
                currentValue++;
                this.Invalidate();
            }
        }
    }
}
