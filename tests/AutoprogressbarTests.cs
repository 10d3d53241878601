/*
 * Tests put a real Autoprogressbar on a shown form and judge it by rendered pixels. DrawToBitmap
 * captures the control, and FillWidth measures the fill along the middle row. WaitUntil pumps
 * messages so the animation timer can advance. Expected colours are built from system colours with
 * Scale.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace AutoProgress.Tests
{
    // One class, so xunit never runs these tests in parallel on the one display.
    public class AutoprogressbarTests
    {
        private static Autoprogressbar ShowBar(Form form)
        {
            // The tests read a full fill of this 200-pixel bar as 196 pixels.
            var bar = new Autoprogressbar { Width = 200, Height = 20 };
            form.Controls.Add(bar);
            form.Show();
            return bar;
        }

        private static Autoprogressbar ShowHalfFullBar(Form form)
        {
            var bar = ShowBar(form);
            bar.Max = 10;
            bar.Val = 5;
            // Waiting here lets callers start from a settled fill rather than from a frame of the
            // animation.
            WaitUntil(() => FillWidth(bar) == 96);
            return bar;
        }

        private static Bitmap Render(Autoprogressbar bar)
        {
            var bitmap = new Bitmap(bar.Width, bar.Height);
            bar.DrawToBitmap(bitmap, new Rectangle(0, 0, bar.Width, bar.Height));
            return bitmap;
        }

        private static int FillWidth(Autoprogressbar bar)
        {
            using (var bitmap = Render(bar))
            {
                // The scan starts at x 2 and stops at the first SystemColors.Control pixel or at
                // Width - 1, so the result is at most Width - 3. For example, a stop at x 98 gives
                // a width of 96.
                int x = 2, control = SystemColors.Control.ToArgb();
                while (x < bar.Width - 1 && bitmap.GetPixel(x, bar.Height / 2).ToArgb() != control) x++;
                return x - 2;
            }
        }

        // Pumps the message loop, so the timer ticks, until the condition holds or a deadline passes.
        private static void WaitUntil(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!condition() && DateTime.UtcNow < deadline) Application.DoEvents();
            // Re-checking the condition makes a timeout fail the test instead of returning
            // silently.
            Assert.True(condition());
        }

        // A live bar must repaint when a drawn property changes, not only when DrawToBitmap asks.
        private static void AssertRepaints(Autoprogressbar bar, Action change)
        {
            bool invalidated = false;
            InvalidateEventHandler handler = (sender, e) => invalidated = true;
            // Subscribing only around the change keeps invalidations from before or after it out
            // of the count.
            bar.Invalidated += handler;
            change();
            bar.Invalidated -= handler;
            Assert.True(invalidated);
        }

        private static Color Scale(Color color, double factor)
        {
            // The three-argument FromArgb gives an opaque colour, so it can be compared with
            // rendered pixels. Convert.ToInt32 rounds each channel, so 255 at 0.5 gives 128.
            return Color.FromArgb(Convert.ToInt32(color.R * factor), Convert.ToInt32(color.G * factor), Convert.ToInt32(color.B * factor));
        }

        [Fact]
        public void FillAnimatesUpToValSnapsDownAndStopsAtTheEnd()
        {
            using (var form = new Form())
            {
                var bar = ShowBar(form);
                bar.DrawPercentString = false;
                AssertRepaints(bar, () => bar.Max = 200);
                bar.Val = 100;
                // Right after Val is set, the fill is still short of 96, which shows that it grows
                // over time.
                Assert.True(FillWidth(bar) < 96);
                WaitUntil(() => FillWidth(bar) == 96);

                bar.Val = 40;
                // This is checked without waiting, so lowering Val must shrink the fill at once.
                Assert.Equal(36, FillWidth(bar));

                // 500 exceeds Max, so the fill must stop at the full width.
                bar.Val = 500;
                WaitUntil(() => FillWidth(bar) == 196);
                // Pumping for another half second checks that the timer never pushes the fill past
                // 196.
                var ticks = DateTime.UtcNow.AddSeconds(0.5);
                while (DateTime.UtcNow < ticks) Application.DoEvents();
                Assert.Equal(196, FillWidth(bar));

                // A Max of zero, before the total is known, paints an empty bar.
                bar.Max = 0;
                Assert.Equal(0, FillWidth(bar));
            }
        }

        [Fact]
        public void FillColourDeepensWithProgressOrStaysConstant()
        {
            using (var form = new Form())
            {
                var bar = ShowHalfFullBar(form);
                bar.DrawPercentString = false;
                // Pixel (50, 10) lies inside the 96-pixel half fill.
                Func<Color> fill = () => { using (var b = Render(bar)) return b.GetPixel(50, 10); };
                Assert.Equal(Scale(SystemColors.Highlight, 0.5).ToArgb(), fill().ToArgb());

                AssertRepaints(bar, () => bar.ConstantProgressColor = true);
                Assert.Equal(Scale(SystemColors.Control, 0.25).ToArgb(), fill().ToArgb());
                AssertRepaints(bar, () => bar.BackColorPercentage = 0.5);
                Assert.Equal(Scale(SystemColors.Control, 0.5).ToArgb(), fill().ToArgb());
                bar.BackColorPercentage = 2;
                Assert.Equal(Color.White.ToArgb(), fill().ToArgb());
            }
        }

        [Fact]
        public void PercentCaptionIsDrawnInsideTheFillOnlyWhenOnAndBelowFull()
        {
            using (var form = new Form())
            {
                var bar = ShowHalfFullBar(form);
                bar.ConstantProgressColor = true;
                Func<int> captionPixels = () =>
                {
                    using (var b = Render(bar))
                    {
                        // Any pixel in the filled area that differs from the constant fill colour
                        // counts as caption ink. Rows 2 to Height - 3 skip the edge.
                        int count = 0, fill = Scale(SystemColors.Control, 0.25).ToArgb(), end = 2 + FillWidth(bar);
                        for (int x = 2; x < end; x++)
                            for (int y = 2; y < bar.Height - 2; y++)
                                if (b.GetPixel(x, y).ToArgb() != fill) count++;
                        return count;
                    }
                };
                Assert.True(captionPixels() > 0);

                AssertRepaints(bar, () => bar.DrawPercentString = false);
                Assert.Equal(0, captionPixels());

                bar.DrawPercentString = true;
                // At Val equal to Max the bar is full, and no caption is expected.
                bar.Val = 10;
                WaitUntil(() => FillWidth(bar) == 196);
                Assert.Equal(0, captionPixels());
            }
        }
    }
}
