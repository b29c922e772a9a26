/*
 * Renders a WPF element at its current on-screen size onto a white background and saves it as a
 * JPEG file, by painting it through a VisualBrush into a DrawingVisual and rendering that into a
 * bitmap.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WpfOrderAgent
{
    /// <summary>
    /// Speichert ein WPF-Element (die Unterschrift) als JPEG-Datei, auf weißem Grund.
    /// </summary>
    class ExportToJPG
    {
        public void Export(FrameworkElement element, string fileName)
        {
            int width = (int)element.ActualWidth;
            int height = (int)element.ActualHeight;
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                // The white fill comes first so that transparent parts of the element, such as the
                // space around signature strokes, come out white in the JPEG, which has no alpha
                // channel.
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
                dc.DrawRectangle(new VisualBrush(element), null, new Rect(0, 0, width, height));
            }
            // At 96 dpi one device-independent unit is one pixel, so the bitmap matches the drawn
            // rectangle exactly.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (FileStream file = File.Create(fileName)) encoder.Save(file);
        }
    }
}
