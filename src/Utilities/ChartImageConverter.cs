using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using LiveChartsCore;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView.SKCharts;
using SkiaSharp;

namespace SchoolUI.Utilities
{
    /// <summary>
    /// Draws a cartesian chart to a bitmap for an Image, since the LiveCharts WPF control is not
    /// available. Bind a MultiBinding of the series (ISeries[]), then optionally the X axes and the
    /// Y axes; the image is redrawn whenever any of them is replaced. Returns null (no image) when
    /// there are no series.
    /// </summary>
    public class ChartImageConverter : IMultiValueConverter
    {
        public int Width { get; set; } = 600;

        public int Height { get; set; } = 300;

        public object? Convert(object?[] values, Type targetType, object? parameter, CultureInfo? culture)
        {
            if (values.Length < 1 || values[0] is not ISeries[] series || series.Length == 0)
                return null;

            try
            {
                var chart = new SKCartesianChart
                {
                    Width = Width,
                    Height = Height,
                    Background = SKColors.White,
                    Series = series
                };

                if (values.Length > 1 && values[1] is ICartesianAxis[] xAxes && xAxes.Length > 0)
                    chart.XAxes = xAxes;

                if (values.Length > 2 && values[2] is ICartesianAxis[] yAxes && yAxes.Length > 0)
                    chart.YAxes = yAxes;

                using var stream = new MemoryStream();
                chart.SaveImage(stream, SKEncodedImageFormat.Png, 100);
                stream.Position = 0;

                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();

                return image;
            }
            catch (Exception)
            {
                // A chart that cannot be drawn shows no image rather than breaking the page.
                return null;
            }
        }

        public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo? culture)
        {
            throw new NotImplementedException();
        }
    }
}
