// Stand-in for the ChartDirector chart renderer, which no package registry serves. It holds only
// the members that SSDWidget calls; it draws nothing and applies no licence. makeChart writes a
// blank PNG of the chart's size, so that the pages can open the file they asked for.
using System.Drawing;
using System.Drawing.Imaging;

namespace ChartDirector
{
    public class Chart
    {
        // Only the callers' names matter here: no colour or position is drawn.
        public const int Transparent = -1;
        public const int DataColor = 1;
        public const int TopCenter = 2;

        public static string setLicenseCode(string licenseCode)
        {
            return "";
        }
    }

    public class LegendBox
    {
        public void setAlignment(int alignment)
        {
        }

        public void setFontColor(int color)
        {
        }

        public void setBackground(int color, int edgeColor)
        {
        }

        public void setText(string text)
        {
        }
    }

    public class PieChart
    {
        private readonly int width;
        private readonly int height;

        public PieChart(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void setPieSize(int x, int y, int r)
        {
        }

        public void setData(double[] data, string[] labels)
        {
        }

        public void setLabelStyle(string font, double fontSize, int fontColor)
        {
        }

        public void setBackground(int color, int edgeColor)
        {
        }

        public void setColors(int paletteEntry, int[] colors)
        {
        }

        public LegendBox addLegend(int x, int y, bool vertical, string font, double fontSize)
        {
            return new LegendBox();
        }

        public bool makeChart(string filename)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                bitmap.Save(filename, ImageFormat.Png);
            }
            return true;
        }
    }
}
