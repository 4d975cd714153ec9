/*
 * Animates the progress dialog's spinner: each 150 ms tick shows the next of six frame images from
 * the application's packed resources. The constructor only wires the timer and sets its interval;
 * the owner starts and stops it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SSDWidget
{
    /// <summary>
    /// WindowProgressDialog.xaml 的互動邏輯
    /// </summary>
    public partial class WindowProgressDialog : Window
    {
        // The owner starts the spinner before ShowDialog and stops it before Close.
        public DispatcherTimer dispatcherTimer = new DispatcherTimer();
        int count = 1;

        public WindowProgressDialog()
        {
            InitializeComponent();

            dispatcherTimer.Tick += new EventHandler(timer_Tick);
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(150);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri("pack://application:,,,/image/TestTool/progress" + count + ".png", UriKind.Absolute);
            image.EndInit();
            image_Test_Progress.Stretch = Stretch.Fill;
            image_Test_Progress.Source = image;

            // count runs from 1 to 6 and then wraps, so the frames show as 1, 2, …, 6, 1, 2 and so
            // on. A new BitmapImage is loaded on every tick.
            if (count == 6) count = 1;
            else count++;
        }
    }
}
