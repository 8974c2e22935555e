/*
 * Reads hardware descriptions through WMI on a worker thread and shows them in eight text fields.
 * InitEvent runs eight queries in a fixed order, and each query fills one slot of param: CPU,
 * board, memory, disk, GPU, sound, network adapter and operating system. Once all queries are
 * done, the whole array is handed to the UI thread, which copies slot 0 into C1 through slot 7
 * into C8.
 */
using MiniScreenProject.Properties;
using System;
using System.IO.Ports;
using System.Management;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace MiniScreenProject.UserCtrl
{
    /// <summary>
    /// HandwareInfo.xaml 的交互逻辑
    /// </summary>
    public partial class HandwareInfo : UserControl
    {
        /// <summary>
        /// A slot whose query returns no instance keeps its earlier value, which is null on the
        /// first run.
        /// </summary>
        string[] param=new string[8];
        public HandwareInfo()
        {

            InitializeComponent();
        }
        /// <summary>
        /// Every call starts a new thread that refills param. The WMI queries can be slow, so they
        /// run off the UI thread.
        /// </summary>
        private void InitEvent(object sender, RoutedEventArgs e)
        {
            Thread thread = new Thread(() =>
            {
                // CPU信息
                ManagementObjectSearcher processorInfo =
                new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
                // With several instances, each one overwrites the slot, so the last one wins. The
                // same applies to the board, memory, GPU, sound and network queries.
                foreach (ManagementObject obj in processorInfo.Get())
                {
                    Console.WriteLine("CPU型号: " + obj["Name"]?.ToString());
                    param[0] = obj["Name"]?.ToString();
                }

                // 主板信息
                ManagementObjectSearcher motherboardInfo =
                new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
                foreach (ManagementObject obj in motherboardInfo.Get())
                {
                    param[1] = obj["Product"]?.ToString();
                }

                // 内存信息
                ManagementObjectSearcher memoryInfo =
                    new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory");
                foreach (ManagementObject obj in memoryInfo.Get())
                {
                    param[2] = obj["PartNumber"]?.ToString();
                }

                // 硬盘信息
                ManagementObjectSearcher diskInfo =
                    new ManagementObjectSearcher(
                        "SELECT * FROM Win32_DiskDrive WHERE InterfaceType='IDE' OR InterfaceType='SCSI'");
                // The break keeps the first IDE or SCSI drive only.
                foreach (ManagementObject obj in diskInfo.Get())
                {
                    param[3] = obj["Model"]?.ToString();
                    break;
                }

                // 显卡信息
                ManagementObjectSearcher gpuInfo =
                    new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
                foreach (ManagementObject obj in gpuInfo.Get())
                {
                    param[4] = obj["Name"]?.ToString();
                }

                // 声卡信息
                ManagementObjectSearcher soundInfo =
                    new ManagementObjectSearcher("SELECT * FROM Win32_SoundDevice");
                foreach (ManagementObject obj in soundInfo.Get())
                {
                    param[5] = obj["Name"]?.ToString();
                }

                // 网卡信息
                ManagementObjectSearcher networkInfo =
                    new ManagementObjectSearcher(
                        "SELECT * FROM Win32_NetworkAdapter WHERE NetConnectionID IS NOT NULL");
                // Only adapters that have a connection ID are queried, and the last one listed is
                // shown.
                foreach (ManagementObject obj in networkInfo.Get())
                {
                    param[6] = obj["Name"]?.ToString();
                }

                // 操作系统信息
                ManagementObjectSearcher systemInfo =
                    new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
                // Takes the first operating system instance and reads its Caption.
                foreach (ManagementObject obj in systemInfo.Get())
                {
                    param[7] = obj.GetPropertyValue("Caption")?.ToString();
                    break;
                }
                // Invoke blocks the worker until the UI thread has set all eight texts. The
                // controls are touched only on the UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    C1.Text = param[0];
                    C2.Text = param[1];
                    C3.Text = param[2];
                    C4.Text = param[3];
                    C5.Text = param[4];
                    C6.Text = param[5];
                    C7.Text = param[6];
                    C8.Text = param[7];
                }));
            });
            thread.Start();
        }
    }
}
