/*
 * A window runs a two-second dispatcher timer that steps through a fixed list of image file names,
 * building a pack URI for each in turn and wrapping the index back to the first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace MiniScreenProject
{
    public partial class Window1 : Window
    {
        /// <summary>
        /// List order is the cycle order.
        /// </summary>
        private List<string> imagePaths = new List<string> { "1.png", "2.png", "3.png" };
        /// <summary>
        /// Stays within 0..Count-1 because each tick advances it modulo Count, e.g. 2 becomes 0.
        /// </summary>
        private int currentIndex = 0;
        private DispatcherTimer timer;

        public Window1()
        {
            InitializeComponent();
            // 初始化定时器
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(2); // 每2秒切换一次
            timer.Tick += Timer_Tick;
            timer.Start();
            // The timer is stopped with the window, so it neither ticks on nor keeps it alive.
            Closed += (sender, e) => timer.Stop();
        }

        /// <summary>
        /// DispatcherTimer raises Tick on the UI thread, so the index needs no locking.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // 更新图片源
            string currentImage = imagePaths[currentIndex];
            // The pack URI addresses a resource built into the application, e.g. "2.png" resolves
            // to /Image/2.png.
            BitmapImage bitmap = new BitmapImage(new Uri($"pack://application:,,,/Image/{currentImage}"));

            

            // 更新索引
            currentIndex = (currentIndex + 1) % imagePaths.Count;
        }
    }
}
