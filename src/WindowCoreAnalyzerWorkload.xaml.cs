/*
 * Shows the Core Analyzer workload of the drive at DriveInfoLog.CurrDev as six pie charts drawn
 * with ChartDirector. ShowPieChart copies one row of each CoreAnalyzerWorkload table into a double
 * array. GenPieChart renders that array to a PNG named after the device index, and ShowChart loads
 * the file into its Image control. The window only reads the shared tables, so they must be filled
 * before ShowPieChart runs.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ChartDirector;

namespace SSDWidget
{
    /// <summary>
    /// WindowCoreAnalyzerWorkload.xaml 的互動邏輯
    /// </summary>
    public partial class WindowCoreAnalyzerWorkload : Window
    {
        public WindowCoreAnalyzerWorkload()
        {
            InitializeComponent();
        }

        public void SetLocate(double top, double left)
        {
            // Places the window 190 units below the given top, at the given left.
            this.Top = top + (this.ActualHeight - this.ActualHeight) / 2 + 190;
            this.Left = left + (this.ActualWidth - this.ActualWidth) / 2;
        }

        public void SetDriveModelLabel()
        {
            // FindResource throws ResourceNotFoundException if the string dictionary lacks "Disk",
            // so the key must exist in both language files.
            this.label_DiskNumber_ModelName.Content = this.FindResource("Disk").ToString() + " " + DriveInfoLog.Phyno[DriveInfoLog.CurrDev] + "     " + DriveInfoLog.ModelName[DriveInfoLog.CurrDev];
        }

        /// <summary>
        /// Draws one pie for each Core Analyzer summary of the current drive. Each pie is written
        /// to its own PNG file in the working directory and then shown from that file.
        /// </summary>
        public void ShowPieChart()
        {
            int idx = DriveInfoLog.CurrDev;

            ShowChart(image_Command, "CoreAnalyzer" + idx + "_Command.png", GetRow(CoreAnalyzerWorkload.gTotalCmdSumSum, idx));
            ShowChart(image_Sector, "CoreAnalyzer" + idx + "_Sector.png", GetRow(CoreAnalyzerWorkload.gTotalSectorSum, idx));
            ShowChart(image_SeqRand, "CoreAnalyzer" + idx + "_SeqRand.png", GetRow(CoreAnalyzerWorkload.gTotalSeqRandCmdSum, idx));
            ShowChart(image_ReadLength, "CoreAnalyzer" + idx + "_ReadLength.png", GetRow(CoreAnalyzerWorkload.gReadLensSum, idx));
            ShowChart(image_WriteLength, "CoreAnalyzer" + idx + "_WriteLength.png", GetRow(CoreAnalyzerWorkload.gWriteLensSum, idx));
            ShowChart(image_Alignment4K, "CoreAnalyzer" + idx + "_Alignment4K.png", GetRow(CoreAnalyzerWorkload.gAligment4kSum, idx));
        }

        private double[] GetRow(ulong[,] sums, int idx)
        {
            // The row length comes from the table's second dimension, so gTotalSectorSum gives 2
            // values and gWriteLensSum gives 8. The ulong counts become doubles, which lose
            // precision above 2^53.
            double[] data = new double[sums.GetLength(1)];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = sums[idx, i];
            }
            return data;
        }

        private void ShowChart(Image image, string FileName, double[] data)
        {
            // The buckets have no names of their own, so each is labelled with its index.
            string[] labels = new string[data.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i] = i.ToString();
            }

            GenPieChart(FileName, data, labels);

            // The file is opened by its relative name, so it is read from the current working
            // directory, where makeChart wrote it.
            FileStream fs = new FileStream(FileName, FileMode.Open);
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = fs;
            // OnLoad makes EndInit read the whole image into memory, which is why the stream can
            // be closed right after.
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.EndInit();
            // Closing the file releases it so the next call can overwrite it.
            fs.Close();

            image.BeginInit();
            image.Source = bi;
            image.EndInit();
        }

        private void GenPieChart(string FileName, double[] data, string[] labels)
        {
            PieChart c = new PieChart(200, 200);
            // The pie is centred at (95, 120) with radius 53 inside the 200 by 200 image, leaving
            // the top free for the legend placed at y 5.
            c.setPieSize(95, 120, 53);
            c.setData(data, labels);
            // An empty font name and a transparent colour make the slice labels invisible; the
            // legend shows the values instead.
            c.setLabelStyle("", 8, Chart.Transparent);
            c.setBackground(0x50505a, 0x50505a);
            // Eight colours cover the widest table row of 8 buckets, so no two slices share a
            // colour.
            int[] colors = { 0x00f0b4, 0xcdf54b, 0x3296fa, 0xfa6464, 0xfab432, 0xb464fa, 0x64fafa, 0xc8c8c8 };
            c.setColors(Chart.DataColor, colors);
            LegendBox b = c.addLegend(95, 5, true, "Microsoft JhengHei Bold", 11);
            b.setAlignment(Chart.TopCenter);
            b.setFontColor(0xffffff);
            b.setBackground(Chart.Transparent, Chart.Transparent);
            // Each legend row is a 50-pixel label block followed by a 100-pixel right-aligned
            // value block, so the values line up in a column.
            b.setText("<*block,width=50*>{label}<*/*><*block,width=100,halign=right*>{value}<*/*>");
            c.makeChart(FileName);
        }
    }
}
