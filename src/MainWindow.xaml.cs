/*
 * Drives a small USB serial display from a tray-resident WPF window. Every 2 seconds a
 * DispatcherTimer tick starts a worker thread that finds or opens the serial port and reads
 * sensors through the SDK held by App. Back on the UI thread, the tick either sends a packed
 * sensor frame or starts a slideshow thread that streams JPEG files from a temp folder as RGB565
 * packets. Power and plug events run alongside: a suspend/resume callback and SystemEvents
 * handlers pause the SDK and close the port, and a WMI watcher opens or closes the port as COM
 * devices come and go. The static _serialPort, lockObject and portLock are shared by all these
 * threads, and a picture transfer takes lockObject before portLock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CPUIDSDKWrapper;
using MiniScreenProject.Model;
using MiniScreenProject.Properties;
using MiniScreenProject.UserCtrl;
using MiniScreenProject.Utils;
using Microsoft.Win32;
using static MiniScreenProject.Utils.ByteOperation;
using FormsNotifyIcon = System.Windows.Forms.NotifyIcon;
using MessageBox = HandyControl.Controls.MessageBox;
using SystemParameters = System.Windows.SystemParameters;
using MouseButtons = System.Windows.Forms.MouseButtons;

namespace MiniScreenProject;

/// <summary>
///     Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// Fields of the 4-byte image header that SetDiyBackground and SendPictureData pack by hand: cf
    /// in the lowest bits, w from bit 10 and h from bit 21, with always_zero and reserved set to 0
    /// by both senders. The struct itself is never marshaled.
    /// </summary>
    private struct lv_img_header_t
    {
        public uint cf;
        public uint always_zero;
        public uint reserved;
        public uint w;
        public uint h;
    }

    /// <summary>
    /// Command frame that StructToBytes marshals into 12 bytes in field order: Flag as 4
    /// little-endian bytes, the command id, three parameter bytes, then the 4-byte time.
    /// SetBacklight sends it with time 5000.
    /// </summary>
    public struct p_cmd_t
    {
        /// <summary>
        /// Every sender sets 0x55AA55AA, which marshals to AA 55 AA 55, the same four bytes that
        /// the hand-built packets start with.
        /// </summary>
        public uint Flag;
        public byte CmdId;
        public byte Param;
        public byte Param1;
        public byte Param2;
        public uint time;
    }

    /// <summary>
    /// Start frame of an image transfer, 12 bytes when marshaled. The senders insert the 4 packed
    /// header bytes at offset 8, just ahead of area, which makes the frame 16 bytes.
    /// </summary>
    public struct pdate_background_cmd_t
    {
        public uint Flag;
        public byte CmdId;
        public byte Param;
        public byte Param1;
        public byte Param2;
        /// <summary>
        /// Pixel byte count of the image. For 960 x 376 at 2 bytes per pixel this is 721920.
        /// </summary>
        public uint area;
    }

    /// <summary>
    /// Shortest frame, 8 bytes: Flag, the command id and three zero parameters. CloseTFT and
    /// SessionEnding send it with CmdId 0x0A, and OpenTFT sends it with 0x0B.
    /// </summary>
    public struct psleep_data_cmd_t
    {
        public uint Flag;
        public byte CmdId;
        public byte Param;
        public byte Param1;
        public byte Param2;
    }

    /// <summary>
    /// Managed mirror of the Win32 structure passed to PowerRegisterSuspendResumeNotification.
    /// Callback is marshaled as a function pointer into DeviceNotifyCallback.
    /// </summary>
    public struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
    {
        public DeviceNotifyCallbackRoutine Callback;
        public IntPtr Context;
    }

    /// <summary>
    /// The power notification calls this with the PBT_ event code in type. DeviceNotifyCallback
    /// returns 0 for every code.
    /// </summary>
    public delegate int DeviceNotifyCallbackRoutine(IntPtr context, int type, IntPtr setting);


    /// <summary>
    /// With DEVICE_NOTIFY_CALLBACK as flags, Windows calls recipient.Callback on suspend and
    /// resume, and the registration handle is written into registrationHandle.
    /// </summary>
    [DllImport("Powrprof.dll", SetLastError = true)]
    private static extern uint PowerRegisterSuspendResumeNotification(
        uint flags,
        ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS receipient,
        ref IntPtr registrationHandle);

    [DllImport("Powrprof.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
    public static extern bool SetSuspendState(bool hibernate, bool forceCritical, bool disableWakeEvent);

    [DllImport("kernel32.dll")]
    public static extern uint SetThreadExecutionState(uint esFlags);

    private const int WM_POWERBROADCAST = 0x0218;
    /// <summary>
    /// Win32 PBT_ event codes that DeviceNotifyCallback switches on. Only PBT_APMRESUMEAUTOMATIC
    /// and PBT_APMSUSPEND change any state.
    /// </summary>
    private const int PBT_APMPOWERSTATUSCHANGE = 0x000A;
    private const int PBT_APMRESUMEAUTOMATIC = 0x0012;
    private const int PBT_APMRESUMESUSPEND = 0x0007;
    private const int PBT_APMSUSPEND = 0x0004;
    private const int PBT_POWERSETTINGCHANGE = 0x8013;
    private const int DEVICE_NOTIFY_CALLBACK = 2;

    /// <summary>
    /// The one port shared by the tick worker, the WMI event thread, the slideshow thread and the
    /// background upload threads. Null means no port object exists: CloseSerialPort disposes it and
    /// sets it to null, and OpenSerialPort builds a new one only while it is null.
    /// </summary>
    public static SerialPort? _serialPort;

    /// <summary>
    /// The field is static, so its ticks run on the dispatcher of the thread that first touched
    /// MainWindow. PowerModeChanged stops it on suspend and starts it again on resume.
    /// </summary>
    public static DispatcherTimer timer = new DispatcherTimer();

    private static bool IsLock = false;
    /// <summary>
    /// Set to true by the suspend callback and to false on automatic resume. While it is true, each
    /// tick returns at once and CheckPort closes the port.
    /// </summary>
    private static bool ModernStandby = false;

    /// <summary>
    /// Receives each tick's reading on the UI thread. It points at SetUIValue of the HardwareCheck
    /// page made last by the constructor or by Handle command 3.
    /// </summary>
    private RefreshDelegate display;
    private static IntPtr registrationHandle = new IntPtr();
    /// <summary>
    /// The most recent slideshow thread. The tick aborts it when the slideshow toggle is off, and
    /// Handle aborts it on exit.
    /// </summary>
    private Thread? th;
    /// <summary>
    /// The COM name that CheckPort last matched, such as COM5.
    /// </summary>
    private string portName = "";

    /// <summary>
    /// True while SendPictureData is making a pass over the picture folder. A tick starts a new
    /// slideshow thread only while it is false, and the resume handler clears it.
    /// </summary>
    private static bool isExecuting = false;
    /// <summary>
    /// Held by every picture transfer (the slideshow and the background uploads), so two never mix
    /// their packets on the port.
    /// </summary>
    public static readonly object lockObject = new();
    /// <summary>
    /// Held by a background upload for its whole transfer; WriteToSerialPort leaves its frame out
    /// while it is held.
    /// </summary>
    public static readonly object portLock = new();

    /// <summary>
    /// Kept in a static field so the delegate in Callback stays reachable for as long as Windows
    /// may call it. A collected delegate would leave the native side holding a dangling function
    /// pointer.
    /// </summary>
    private static DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS recipient;

    private static IntPtr pRecipient = new IntPtr();

    /// <summary>
    /// ReadComputerBySdk checks only the keys "RamTemp", "DiskTemp" and "GpuFreq", and each key
    /// present switches off one sensor-name mapping. The values are never read.
    /// </summary>
    public static Dictionary<string, string> monitor = new();
    /// <summary>
    /// One TFT page kept for the window's whole life, so Handle command 5 shows the same instance
    /// every time.
    /// </summary>
    private TFT tft = new();

    /// <summary>
    /// Counts ticks that find the port open. CheckPort sends SyncTime when the count is 0 or a
    /// multiple of 500.
    /// </summary>
    private int NumberofTimes = 0;

    /// <summary>
    /// Becomes true once a tick sees the slideshow toggle on. The first tick after the toggle goes
    /// off sends switcherMode("1") exactly once and clears it.
    /// </summary>
    private bool IsStart = false;
    /// <summary>
    /// Each ReadComputerBySdk call on the worker thread replaces this with a new object, which is
    /// then read inside Dispatcher.Invoke.
    /// </summary>
    public ComputerParameter? computerParameter;

    private FormsNotifyIcon? notifyIcon;
    private ManagementEventWatcher? portWatcher;

    /// <summary>
    /// The order matters. The SDK is created before start(), so the first tick, 2 s later, has a
    /// sensor source. The power callback and WMI watcher are registered next, and display is set
    /// last from the first HardwareCheck page.
    /// </summary>
    public MainWindow()
    {
        WriteBat();
        InitializeComponent();
        App.CreateSdk();
        start();
        StartLister();
        SystemEvents.SessionEnding += SystemEvents_SessionEnding;
        SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        var hardwareCheck = new HardwareCheck();
        XC.Content = hardwareCheck;
        display = hardwareCheck.SetUIValue;
    }

    /// <summary>
    /// Writes AutoStart.bat on every start, overwriting any earlier copy. Both the file's location
    /// and the cd target come from the current directory at write time, not from the executable's
    /// folder.
    /// </summary>
    public void WriteBat()
    {
        using (var sw = new StreamWriter(Directory.GetCurrentDirectory() + @"\AutoStart.bat"))
        {
            sw.WriteLine("cd /d \"" + Directory.GetCurrentDirectory() + "\"");
            sw.WriteLine("start \"\" \"SYNOBEX-FAN.exe\"");
        }
    }

    /// <summary>
    /// Uploads a custom background over the serial link: an opening frame, a start frame with the
    /// image header, the pixel data in 50-byte chunks, and a closing frame. It holds lockObject and
    /// portLock throughout, so neither the slideshow nor the ticks' frames come in between. Any
    /// exception, including a null port or a reply that does not come, is swallowed.
    /// </summary>
    public void SetDiyBackground(string tempPicture)
    {
        try
        {
            // lockObject is taken before portLock. WriteToSerialPort only tries portLock and never
            // waits for it, so no thread waits for lockObject while holding portLock.
            lock (lockObject)
            lock (portLock)
            using (var fs = new FileStream(tempPicture, FileMode.Open, FileAccess.Read))
            {
                // Image.FromStream needs its stream to stay open while the image is in use. The
                // using around fs keeps it open until the upload ends.
                var img = System.Drawing.Image.FromStream(fs);
                // Only 960 x 376 is accepted. Any other size shows a message box and returns,
                // which releases both locks before anything is written.
                if (img.Width != 960 || img.Height != 376)
                {
                    MessageBox.Show("图片分辨率必须为960*376！");
                    return;
                }

                // 960 * 376 pixels at 2 bytes each gives 721920 bytes, with the low byte of each
                // pixel first.
                var rgb565Data = GetRGB565ByteArray(new Bitmap(img));

                uint w = 960;
                uint h = 376;

                var cmd = new pdate_background_cmd_t
                {
                    Flag = 0x55AA55AA,
                    CmdId = 1,
                    Param = 0,
                    Param1 = 0,
                    Param2 = 0,
                    area = w * h * 2
                };

                // Opening frame: the AA 55 AA 55 magic, type byte 2 and a zero parameter. The
                // closing frame further down differs only in having the parameter set to 1.
                var packet1 = new List<byte>
                {
                    0xAA, 0x55, 0xAA, 0x55, 0x02, 0x00, 0x00, 0x00, 0x00
                };
                _serialPort.Write(packet1.ToArray(), 0, packet1.Count);
                // Each write waits until the screen answers with any bytes, which are all read;
                // the content of the reply is never checked, and with no reply within the port's
                // ReadTimeout ReadByte throws and the upload ends.
                _serialPort.ReadByte();
                // Drains anything else that arrived, so the next ReadByte waits for a fresh answer
                // to the next packet.
                _serialPort.ReadExisting();

                var imgHeader = new lv_img_header_t();
                imgHeader.cf = 4;
                imgHeader.always_zero = 0;
                imgHeader.reserved = 0;
                imgHeader.h = h;
                imgHeader.w = w;
                var header = new byte[4];
                // Worked example with cf 4, w 960 and h 376. The bytes are 04; 00, because 960 <<
                // 2 is 0xF00 and only its low byte is kept; 0F, because 15 | 12032 is 0x2F0F; and
                // 2F, because 376 >> 3 is 47. Together they form the little-endian word
                // 0x2F0F0004.
                header[0] = (byte)(imgHeader.cf | (imgHeader.always_zero << 5) | (imgHeader.reserved << 8));
                header[1] = (byte)((imgHeader.reserved >> 2) | (imgHeader.w << 2));
                header[2] = (byte)((imgHeader.w >> 6) | (imgHeader.h << 5));
                header[3] = (byte)(imgHeader.h >> 3);

                // The 12 marshaled bytes with the header inserted at index 8 become AA 55 AA 55,
                // 01 00 00 00, 04 00 0F 2F, followed by area (721920) in 4 bytes.
                var buffer = StructToBytes(cmd).ToList();
                buffer.InsertRange(8, header);
                _serialPort.Write(buffer.ToArray(), 0, buffer.Count);
                _serialPort.ReadByte();
                _serialPort.ReadExisting();

                // Each type-7 packet holds the 8-byte frame, a 4-byte little-endian offset and up
                // to 50 pixel bytes. 721920 bytes take 14438 full packets plus a last packet of 20
                // bytes at offset 721900.
                var bufferSize = 50;
                for (var offset = 0; offset < rgb565Data.Length; offset += bufferSize)
                {
                    // 构建写入数据包

                    var packet = new List<byte>
                    {
                        // 7 数据包类型
                        0xAA, 0x55, 0xAA, 0x55, 0x07, 0x00, 0x00, 0x00
                    };
                    // The offset counts bytes into rgb565Data, not pixels.
                    var offsetBytes = BitConverter.GetBytes(offset);
                    packet.AddRange(offsetBytes);
                    var len = Math.Min(bufferSize, rgb565Data.Length - offset);
                    var dataChunk = new byte[len];
                    Array.Copy(rgb565Data, offset, dataChunk, 0, len);
                    packet.AddRange(dataChunk);

                    // 发送数据包
                    _serialPort.Write(packet.ToArray(), 0, packet.Count);
                    _serialPort.ReadByte();
                    _serialPort.ReadExisting();
                }

                var packet2 = new List<byte>
                {
                    0xAA, 0x55, 0xAA, 0x55, 0x02, 0x01, 0x00, 0x00, 0x00
                };
                // No reply is read after the closing frame.
                _serialPort.Write(packet2.ToArray(), 0, packet2.Count);
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Runs when Windows ends the session. It sends the same 8-byte 0x0A frame as CloseTFT, then
    /// closes the port. If a background upload holds portLock at that moment, the frame is left
    /// out.
    /// </summary>
    private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
    {
        Console.WriteLine("System is shutting down...");
        var psleepDataCmdT = new psleep_data_cmd_t
        {
            Flag = 0x55AA55AA,
            CmdId = 0x0A,
            Param = 0,
            Param1 = 0,
            Param2 = 0
        };
        WriteToSerialPort(StructToBytes(psleepDataCmdT));
        CloseSerialPort();
    }

    /// <summary>
    /// Sent by SessionEnding and by Handle command 2, and on every tick by CheckPort while
    /// SwitchTog is off.
    /// </summary>
    public static void CloseTFT()
    {
        var psleepDataCmdT = new psleep_data_cmd_t
        {
            Flag = 0x55AA55AA,
            CmdId = 0x0A,
            Param = 0,
            Param1 = 0,
            Param2 = 0
        };
        WriteToSerialPort(StructToBytes(psleepDataCmdT));
    }

    /// <summary>
    /// OpenSerialPort sends this 0x0B frame right after opening whenever SwitchTog is set.
    /// </summary>
    public static void OpenTFT()
    {
        var psleepDataCmdT = new psleep_data_cmd_t
        {
            Flag = 0x55AA55AA,
            CmdId = 0x0B,
            Param = 0,
            Param1 = 0,
            Param2 = 0
        };
        WriteToSerialPort(StructToBytes(psleepDataCmdT));
    }

    /// <summary>
    /// Looks through Win32_USBHub for a DeviceID that contains the fixed instance id and calls the
    /// WMI Disable method on each match, logging whether returnValue was 0. Exceptions are not
    /// caught here and reach the caller.
    /// </summary>
    public void DisableUSBHub()
    {
        var USBDeviceID = "USB\\VID_1A40&PID_0101\\5&31036E8E&0&2";
        var wmi = new ManagementObjectSearcher("Select * From Win32_USBHub");
        var moc = wmi.Get();
        foreach (ManagementObject mo in moc)
        {
            if (mo["DeviceID"].ToString().Contains(USBDeviceID))
            {
                // Disable the device
                var outParams = mo.InvokeMethod("Disable", null, null);
                if ((uint)outParams.Properties["returnValue"].Value == 0)
                    Console.WriteLine("USB device disconnected successfully.");
                else
                    Console.WriteLine("Failed to disconnect USB device.");
            }
        }
    }

    /// <summary>
    /// Scans PnP entities whose DeviceID contains USB and calls the WMI Enable method on each one
    /// whose id contains the fixed instance id. Any exception ends the scan and is swallowed.
    /// </summary>
    public static void Enable()
    {
        try
        {
            // 使用WMI启用USB设备
            var deviceInstanceId = "USB\\VID_1A40&PID_0101\\5&31036E8E&0&2";
            var searcher =
                new
                    ManagementObjectSearcher(
                        $"SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '%USB%'");
            foreach (
                ManagementObject device in searcher
                    .Get())
                if (((string)device.GetPropertyValue("DeviceID")).Contains(deviceInstanceId))
                {
                    device.InvokeMethod("Enable", null);
                    Console.WriteLine("USB设备已禁用");
                }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Same scan as Enable, but calls the WMI Disable method on each match. Any exception ends the
    /// scan and is swallowed.
    /// </summary>
    public static void Disable()
    {
        try
        {
            // 使用WMI禁用USB设备
            var deviceInstanceId = "USB\\VID_1A40&PID_0101\\5&31036E8E&0&2";
            var searcher =
                new
                    ManagementObjectSearcher(
                        $"SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '%USB%'");
            foreach (
                ManagementObject device in searcher
                    .Get())
                if (((string)device.GetPropertyValue("DeviceID")).Contains(deviceInstanceId))
                {
                    device.InvokeMethod("Disable", null);
                    Console.WriteLine("USB设备已禁用");
                }
        }
        catch (Exception ex)
        {
        }
    }


    /// <summary>
    /// Registers for suspend and resume callbacks, then starts a WMI watcher. With WITHIN 2, WMI
    /// polls every 2 seconds for creation, deletion or modification of PnP entities whose name
    /// contains "(COM". SerialPortChangeEvent runs on a WMI thread, not the UI thread.
    /// </summary>
    public void StartLister()
    {
        registrationHandle = new IntPtr();
        recipient = new DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS();
        recipient.Callback = DeviceNotifyCallback;
        recipient.Context = IntPtr.Zero;
        pRecipient = Marshal.AllocHGlobal(Marshal.SizeOf(recipient));
        Marshal.StructureToPtr(recipient, pRecipient, false);
        PowerRegisterSuspendResumeNotification(DEVICE_NOTIFY_CALLBACK, ref recipient, ref registrationHandle);
        portWatcher = new ManagementEventWatcher("SELECT * FROM __InstanceOperationEvent WITHIN 2 " +
                                                 "WHERE TargetInstance ISA 'Win32_PnPEntity' AND TargetInstance.Name LIKE '%(COM%'");
        portWatcher.EventArrived += SerialPortChangeEvent;
        portWatcher.Start();
    }

    /// <summary>
    /// On suspend this resets App.pauseEvent, sets ModernStandby so ticks stop, and clears
    /// App.NeedStop. On automatic resume it sets the event, clears ModernStandby and closes the
    /// port, so the next tick's CheckPort opens the port afresh. The other codes change nothing.
    /// </summary>
    private int DeviceNotifyCallback(IntPtr context, int type, IntPtr setting)
    {
        switch (type)
        {
            case PBT_APMRESUMEAUTOMATIC:
                App.pauseEvent.Set();
                ModernStandby = false;
                CloseSerialPort();
                break;
            case PBT_APMSUSPEND:
                App.pauseEvent.Reset();
                ModernStandby = true;
                App.NeedStop = false;
                break;
            case PBT_APMRESUMESUSPEND:
                break;


            case PBT_APMPOWERSTATUSCHANGE:
                break;

            case PBT_POWERSETTINGCHANGE:
                break;
        }

        return 0;
    }

    /// <summary>
    /// On resume this restarts the timer and clears isExecuting. It then spends about 20 s in
    /// sleeps around a full SDK teardown and App.CreateSdk, and closes the port last. All the
    /// waiting blocks the thread that raised the event. On suspend it only stops the timer and
    /// resets the pause event.
    /// </summary>
    private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
        try
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    timer.Start();
                    isExecuting = false;
                    Thread.Sleep(10000);
                    App.pauseEvent.Set();
                    // _shouldStop and the 100 ms wait come before Close, the same stop sequence
                    // that RemoveSDK and Handle command 2 use.
                    App._shouldStop = true;
                    Thread.Sleep(100);
                    App.pSDK.Close();
                    App.pSDK.DestroyInstance();
                    Thread.Sleep(10000);
                    App._shouldStop = false;
                    App.CreateSdk();
                    CloseSerialPort();
                    break;
                case PowerModes.Suspend:
                    timer.Stop();
                    App.pauseEvent.Reset();
                    break;
                default:
                    break;
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    /// <summary>
    /// Blocks its caller for 80 s. After 30 s it resets App.pauseEvent, and after 50 s more it sets
    /// the event again.
    /// </summary>
    public static void ResetSdk()
    {
        Thread.Sleep(30000);
        App.pauseEvent.Reset();
        Thread.Sleep(50000);
        App.pauseEvent.Set();
    }

    /// <summary>
    /// Raises App._shouldStop, allows 100 ms, then closes and destroys the SDK instance. InsertSDK
    /// builds a new instance through App.CreateSdk.
    /// </summary>
    public static void RemoveSDK()
    {
        App._shouldStop = true;
        Thread.Sleep(100);
        App.pSDK.Close();
        App.pSDK.DestroyInstance();
    }

    public static void InsertSDK()
    {
        App.CreateSdk();
    }

    /// <summary>
    /// Sets a 2-second interval and attaches timer_Tick. Each call adds another Tick handler.
    /// </summary>
    public void start()
    {
        timer.Interval = new TimeSpan(0, 0, 2);
        timer.Tick += timer_Tick;
        timer.IsEnabled = true;
        timer.Start();
    }

    /// <summary>
    /// Runs on a WMI thread. A creation event whose name holds COMn opens that port and syncs the
    /// time, but only when no port object exists yet. A deletion of any COM device closes the port,
    /// and modification events are ignored. Unlike CheckPort, this handler does not compare the
    /// device id.
    /// </summary>
    private void SerialPortChangeEvent(object sender, EventArrivedEventArgs e)
    {
        var mo = (ManagementBaseObject)e.NewEvent["TargetInstance"];
        var eventName = e.NewEvent.ClassPath.ClassName;
        if (eventName.Equals("__InstanceCreationEvent"))
        {
            Console.WriteLine("串口已插入:");
            // For example, a name ending in "(COM7)" yields COM7.
            var re = new Regex(@"COM\d+");
            var match = re.Match(mo["Name"].ToString());
            if (match.Success && _serialPort == null)
            {
                OpenSerialPort(match.Value);
                SyncTime();
            }
        }
        else if (eventName.Equals("__InstanceDeletionEvent"))
        {
            CloseSerialPort();
        }
    }

    /// <summary>
    /// Opens the port at 1.5 Mbaud with 1 KB buffers and a 30 s read timeout, or reopens an
    /// existing closed one. It then turns the screen on if the switch is set, and re-uploads a
    /// saved background on a separate thread when its path is rooted.
    /// </summary>
    private void OpenSerialPort(string portName)
    {
        try
        {
            // A new port object for portName is built only when none exists. If an object exists
            // but is closed, it is reopened on its old name and the portName argument is not used.
            if (_serialPort == null)
            {
                _serialPort = new SerialPort(portName);
                _serialPort.ReadBufferSize = 1024;
                _serialPort.WriteBufferSize = 1024;
                _serialPort.BaudRate = 1500000;
                // The picture transfers wait this long for the screen's answer to each packet.
                _serialPort.ReadTimeout = 30000;
                _serialPort.Open();
                // OpenTFT goes through WriteToSerialPort, so its frame is left out if an upload
                // holds portLock at that moment.
                if (Settings.Default.SwitchTog)
                    OpenTFT();
                if (!string.IsNullOrEmpty(Settings.Default.DiyBackground) &&
                    Path.IsPathRooted(Settings.Default.DiyBackground))
                {
                    // The upload gets its own thread because it waits first for lockObject, which
                    // a slideshow can hold for a whole pass, and then for a reply to every packet.
                    var thread = new Thread(() => { SetDiyBackground(Settings.Default.DiyBackground); });
                    thread.Start();
                }
            }
            else if (_serialPort != null && !_serialPort.IsOpen)
            {
                _serialPort.Open();
                if (Settings.Default.SwitchTog)
                    OpenTFT();
                if (!string.IsNullOrEmpty(Settings.Default.DiyBackground) &&
                    Path.IsPathRooted(Settings.Default.DiyBackground))
                {
                    var thread = new Thread(() => { SetDiyBackground(Settings.Default.DiyBackground); });
                    thread.Start();
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Sends a fixed 9-byte type 0x0D frame with parameter 2 through WriteToSerialPort.
    /// </summary>
    public void ModeSwitching()
    {
        var packet = new List<byte>
        {
            0xAA, 0x55, 0xAA, 0x55, 0x0D, 0x02, 0x00, 0x00, 0x00
        };
        WriteToSerialPort(packet.ToArray());
    }

    /// <summary>
    /// Sends a 12-byte p_cmd_t with CmdId 12 and time 5000 through WriteToSerialPort.
    /// </summary>
    public void SetBacklight()
    {
        var cmd = new p_cmd_t
        {
            Flag = 0x55AA55AA,
            CmdId = 12,
            Param = 0,
            Param1 = 0,
            Param2 = 0,
            time = 5000
        };
        WriteToSerialPort(StructToBytes(cmd));
    }

    /// <summary>
    /// Only an open port is closed, disposed and set to null. A port object that exists but is
    /// already closed stays in place, and OpenSerialPort later reopens that same object.
    /// </summary>
    private void CloseSerialPort()
    {
        try
        {
            if (_serialPort != null && _serialPort.IsOpen)
            {
                _serialPort.Close();
                _serialPort.Dispose();
                _serialPort = null;
            }
        }
        catch (Exception ex)
        {
        }
    }

    public void SetTimeout()
    {
    }

    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        try
        {
            // DragMove throws unless the left mouse button is down. The empty catch drops that
            // exception.
            DragMove();
        }
        catch
        {
        }
    }

    #region timer_Tick

    /// <summary>
    /// Uses reflection over the public properties. Each string property still null becomes "0", so
    /// the display and Convert.ToUInt16 get "0" for sensors that were not found this round.
    /// </summary>
    private static void SetDefaultValues(ComputerParameter cp)
    {
        foreach (PropertyInfo prop in cp.GetType().GetProperties())
        {
            if (prop.GetValue(cp) == null)
            {
                if (prop.PropertyType == typeof(string))
                    prop.SetValue(cp, "0");
                else if (prop.PropertyType == typeof(int)) prop.SetValue(cp, 0);
            }
        }
    }

    /// <summary>
    /// Runs on the UI thread every 2 s. The slow work, a WMI port scan and the SDK reads, runs on a
    /// new thread per tick, which then hands the results back through Dispatcher.Invoke.
    /// </summary>
    private void timer_Tick(object? sender, EventArgs e)
    {
        try
        {
            if (ModernStandby)
                return;

            var thread = new Thread(() =>
            {
                //监听usb
                CheckPort();
                //读取硬件信息
                ReadComputerBySdk();

                // Invoke blocks the worker until this block finishes, so the display update and
                // the serial frames below are sent from the UI thread.
                Dispatcher.Invoke(() =>
                {
                    if (computerParameter == null)
                        return;
                    SetDefaultValues(computerParameter);
                    if (display != null)
                        display(computerParameter);
                    var data = new pdate_data_cmd_t();
                    // Only the integer part before the first '.' is sent; the frequencies keep one
                    // decimal in the locale's own separator, so they are cut at ',' too. A value
                    // outside 0-65535 or not a number makes Convert throw, and the tick's data is
                    // lost.
                    data.CpuTemp = Convert.ToUInt16(computerParameter.CpuTemp?.Split('.')[0]);
                    // For example, "3600,5" is cut to "3600" and becomes 3600.
                    data.CpuFreq = Convert.ToUInt16(computerParameter.CpuFreq?.Split('.', ',')[0]);
                    data.CpuFan = Convert.ToUInt16(computerParameter.CpuFan?.Split('.')[0]);
                    data.GpuTemp = Convert.ToUInt16(computerParameter.GpuTemp?.Split('.')[0]);
                    data.GpuFreq = Convert.ToUInt16(computerParameter.GpuFreq?.Split('.', ',')[0]);
                    data.GpuFan = Convert.ToUInt16(computerParameter.GpuFan?.Split('.')[0]);
                    data.RamTemp = Convert.ToUInt16(computerParameter.RamTemp?.Split('.')[0]);
                    data.RamFreq = Convert.ToUInt16(computerParameter.RamFreq?.Split('.')[0]);
                    data.DiskTemp = Convert.ToUInt16(computerParameter.DiskTemp?.Split('.')[0]);
                    // With the slideshow toggle on, no sensor frame is sent. Only the picture
                    // thread uses the port.
                    if (Settings.Default.ElePhoneTog)
                    {
                        // This check runs without the lock and only filters out most repeat
                        // starts. SendPictureData checks the flag again under lockObject.
                        if (!isExecuting)
                        {
                            th = new Thread(() => { SendPictureData(Settings.Default.ElePhoneTog); });
                            th.Start();
                        }

                        IsStart = true;
                    }
                    else
                    {
                        // With the slideshow off, the tick stops any picture thread, sends mode
                        // "1" once after a slideshow, and then sends the sensor frame.
                        th?.Abort();
                        if (IsStart)
                        {
                            switcherMode("1");
                            IsStart = false;
                        }

                        SendToMcu(data);
                    }
                });
            });
            thread.Start();
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Reads the image with GetPixel row by row, starting at the top-left. Each pixel keeps 5 bits
    /// of red, 6 of green and 5 of blue, stored low byte first. For example, (255,128,0) gives r
    /// 31, g 32 and b 0, which is 0xFC00 and is stored as 00 FC.
    /// </summary>
    private static byte[] GetRGB565ByteArray(Bitmap image)
    {
        var width = image.Width;
        var height = image.Height;
        var rgb565Data = new byte[width * height * 2];

        var index = 0;
        for (var y = 0; y < height; y++)
        for (var x = 0; x < width; x++)
        {
            var pixel = image.GetPixel(x, y);
            // Convert the pixel value to RGB565
            var r = pixel.R >> 3;
            var g = pixel.G >> 2;
            var b = pixel.B >> 3;
            var rgb565 = (ushort)((r << 11) | (g << 5) | b);

            // Store the RGB565 value in the byte array
            rgb565Data[index++] = (byte)(rgb565 & 0xFF);
            rgb565Data[index++] = (byte)(rgb565 >> 8);
        }

        return rgb565Data;
    }

    /// <summary>
    /// Copies the struct's marshaled layout through unmanaged memory and frees that memory before
    /// returning. The size comes from Marshal.SizeOf, for example 12 for p_cmd_t and 8 for
    /// psleep_data_cmd_t.
    /// </summary>
    public static byte[] StructToBytes<T>(T structObj) where T : struct
    {
        var size = Marshal.SizeOf(structObj);
        var bytes = new byte[size];
        var structPtr = Marshal.AllocHGlobal(size);
        Marshal.StructureToPtr(structObj, structPtr, false);
        Marshal.Copy(structPtr, bytes, 0, size);
        Marshal.FreeHGlobal(structPtr);
        return bytes;
    }

    /// <summary>
    ///     ImageSource转换为Byte[]
    /// </summary>
    /// <param name="imageSource">待转换的ImageSource 对象</param>
    public byte[] ImageSourceToByteArray(ImageSource imageSource)
    {
        // The cast throws InvalidCastException for any ImageSource that is not a BitmapSource. The
        // result holds the bytes of a complete JPEG file.
        var bitmapSource = (BitmapSource)imageSource;
        var encoder = new JpegBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
        using (var ms = new MemoryStream())
        {
            encoder.Save(ms);
            return ms.ToArray();
        }
    }

    private static byte[] ImageToByteArray(Bitmap image)
    {
        // Encodes through GDI+ as JPEG and returns the bytes of the whole encoded file.
        using (var ms = new MemoryStream())
        {
            image.Save(ms, ImageFormat.Jpeg);
            return ms.ToArray();
        }
    }

    /// <summary>
    /// "1" puts 1 in the parameter byte, and any other string puts 0. SendPictureData sends "0"
    /// after each picture, and the tick sends "1" once when the slideshow is turned off.
    /// </summary>
    public void switcherMode(string model)
    {
        var packet = new List<byte>
        {
            0xAA, 0x55, 0xAA, 0x55, 0x06, 0x00, 0x00, 0x00
        };
        if (model == "1")
            packet = new List<byte>
            {
                0xAA, 0x55, 0xAA, 0x55, 0x06, 0x01, 0x00, 0x00
            };
        WriteToSerialPort(packet.ToArray());
    }

    /// <summary>
    /// Makes one pass over the picture folder while holding lockObject. Each picture goes out as a
    /// type-5 start frame followed by type-8 data packets, and each packet waits for a reply. stop
    /// carries the ElePhoneTog value from when the thread was started.
    /// </summary>
    public void SendPictureData(bool stop)
    {
        Thread.Sleep(1000);
        lock (lockObject)
        {
            // Checked again under lockObject, because the tick reads isExecuting without the lock.
            if (isExecuting)
                return;
            if (_serialPort == null || !_serialPort.IsOpen)
                return;
            try
            {
                isExecuting = true;
                // The folders sit under BaseDirectory, next to the executable. If temp holds no
                // .jpg files, temp01 is used instead. A missing folder throws, and the catch below
                // ends the pass.
                var files = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp"), "*.jpg");
                if (files.Length < 1)
                    files = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp01"), "*.jpg");
                foreach (var pict in files)
                {
                    // Checked before each file, so turning the toggle off or losing the port stops
                    // the pass between pictures.
                    if (_serialPort == null || !_serialPort.IsOpen || !Settings.Default.ElePhoneTog)
                        break;
                    using (var fs = new FileStream(pict, FileMode.Open, FileAccess.Read))
                    {
                        using var img = System.Drawing.Image.FromStream(fs);

                        if (img.Width != 960 || img.Height != 376)
                        {
                            // A wrong-size file ends the whole pass rather than being skipped. The
                            // finally block clears isExecuting, so a later tick starts a new pass
                            // and the message appears again.
                            MessageBox.Show("图片分辨率必须为960*376！");
                            return;
                        }

                        using var rgb565Bitmap = new Bitmap(img);
                        if (_serialPort == null || !_serialPort.IsOpen)
                            break;

                        var rgb565Data = GetRGB565ByteArray(rgb565Bitmap);


                        uint w = 960;
                        uint h = 376;

                        // Same layout as SetDiyBackground's start frame, but with CmdId 5. The
                        // packed header bytes come out as 04 00 0F 2F again.
                        var cmd = new pdate_background_cmd_t
                        {
                            Flag = 0x55AA55AA,
                            CmdId = 5,
                            Param = 0,
                            Param1 = 0,
                            Param2 = 0,
                            area = w * h * 2
                        };

                        // 创建头部帧
                        var imgHeader = new lv_img_header_t();
                        imgHeader.cf = 4;
                        imgHeader.always_zero = 0;
                        imgHeader.reserved = 0;
                        imgHeader.h = h;
                        imgHeader.w = w;
                        var header = new byte[4];
                        header[0] = (byte)(imgHeader.cf | (imgHeader.always_zero << 5) | (imgHeader.reserved << 8));
                        header[1] = (byte)((imgHeader.reserved >> 2) | (imgHeader.w << 2));
                        header[2] = (byte)((imgHeader.w >> 6) | (imgHeader.h << 5));
                        header[3] = (byte)(imgHeader.h >> 3);

                        //发送start帧
                        var buffer = StructToBytes(cmd).ToList();
                        buffer.InsertRange(8, header);
                        if (_serialPort != null && _serialPort.IsOpen)
                        {
                            _serialPort.Write(buffer.ToArray(), 0, buffer.Count);
                            // A reply that does not come within ReadTimeout throws and ends the
                            // slideshow run.
                            _serialPort.ReadByte();
                            _serialPort.ReadExisting();
                        }
                        else
                        {
                            break;
                        }

                        // 721920 / 47 is exactly 15360, so each of the 15360 type-8 packets is 59
                        // bytes (8 frame, 4 offset, 47 pixels) and none is short.
                        var bufferSize = 47;
                        for (var offset = 0; offset < rgb565Data.Length; offset += bufferSize)
                        {
                            // 构建写入数据包

                            var packet = new List<byte>
                            {
                                // 8 数据包类型
                                0xAA, 0x55, 0xAA, 0x55, 0x08, 0x00, 0x00, 0x00
                            };
                            var offsetBytes = BitConverter.GetBytes(offset);
                            packet.AddRange(offsetBytes);
                            var len = Math.Min(bufferSize, rgb565Data.Length - offset);
                            var dataChunk = new byte[len];
                            Array.Copy(rgb565Data, offset, dataChunk, 0, len);
                            packet.AddRange(dataChunk);

                            // 发送数据包
                            if (_serialPort != null && _serialPort.IsOpen)
                            {
                                _serialPort.Write(packet.ToArray(), 0, packet.Count);
                                _serialPort.ReadByte();
                                _serialPort.ReadExisting();
                            }
                            else
                            {
                                break;
                            }
                        }

                        // The end frame is sent only if the toggle was on when the thread started
                        // and is still on now. While this thread holds lockObject, no upload can
                        // hold portLock, so the frame is not dropped for that reason.
                        if (stop && Settings.Default.ElePhoneTog)
                        {
                            //发送end帧
                            switcherMode("0");
                        }

                        // Each picture stays up for 3.5 s with lockObject still held, so a
                        // background upload waits until the whole pass ends.
                        Thread.Sleep(3500);
                    }
                }
            }
            catch (Exception ex)
            {
                isExecuting = false;
            }
            finally
            {
                // Clears the flag on every exit from the pass, including the early return for a
                // wrong-size file.
                isExecuting = false;
            }
        }
    }

    /// <summary>
    /// Builds "0" plus nine toggle digits and reverses the string, so bit 0 is 0 and CpuTemp lands
    /// in bit 1 through DiskTemp in bit 9. For example, with only CpuTemp and DiskTemp on,
    /// "0100000001" becomes "1000000010", which SendToMcu parses as 514.
    /// </summary>
    public string OrganizeTftShow()
    {
        //组织显示开关
        var switchTft = "0" + (Settings.Default.CpuTempTog ? "1" : "0") + (Settings.Default.CpuFreqTog ? "1" : "0") +
                        (Settings.Default.CpuFanTog ? "1" : "0") +
                        (Settings.Default.GpuFreqTog ? "1" : "0") + (Settings.Default.GpuTempTog ? "1" : "0") +
                        (Settings.Default.GpuFanTog ? "1" : "0") +
                        (Settings.Default.RamFreqTog ? "1" : "0") + (Settings.Default.RamTempTog ? "1" : "0") +
                        (Settings.Default.DiskTempTog ? "1" : "0");
        var chars = switchTft.ToCharArray();
        Array.Reverse(chars);
        return new string(chars);
    }

    /// <summary>
    /// Sends command 4 carrying the local year, month, day, hour, minute and second at the moment
    /// of the call.
    /// </summary>
    public void SyncTime()
    {
        var times = DateTime.Now;
        var cmd = new p_data_cmd_t
        {
            Flag = 0x55AA55AA,
            CmdId = 4,
            Param = 0,
            Param1 = 0,
            Param2 = 0,
            year = (ushort)times.Year,
            month = (char)times.Month,
            day = (char)times.Day,
            hour = (char)times.Hour,
            minute = (char)times.Minute,
            second = (char)times.Second,
            Param3 = 0
        };
        WriteToSerialPort(StructToBytes(cmd));
    }

    /// <summary>
    /// A frame that comes while a background upload holds portLock is left out, so it cannot land
    /// between the upload's packets; the ticks send theirs again.
    /// </summary>
    private static void WriteToSerialPort(byte[] data)
    {
        try
        {
            // TryEnter returns at once. A frame is also left out while another thread's
            // WriteToSerialPort is writing, so two frames never interleave. Any write exception is
            // swallowed.
            if (_serialPort != null && _serialPort.IsOpen && Monitor.TryEnter(portLock))
                try
                {
                    _serialPort.Write(data, 0, data.Length);
                }
                finally
                {
                    Monitor.Exit(portLock);
                }
        }
        catch (Exception ex)
        {
        }
    }


    /// <summary>
    /// Copies the nine readings into a command-3 frame. Flags is the toggle mask from
    /// OrganizeTftShow, and RefreshPeriod is the SwitchingSpeed setting times 1000, so 5 becomes
    /// 5000.
    /// </summary>
    public void SendToMcu(pdate_data_cmd_t data)
    {
        WriteToSerialPort(StructToBytes(new pdate_data_cmd_t
        {
            Flag = 0x55AA55AA,
            CmdId = 3,
            Param = 0,
            Param1 = 0,
            Param2 = 0,
            CpuTemp = data.CpuTemp,
            CpuFreq = data.CpuFreq,
            CpuFan = data.CpuFan,
            GpuTemp = data.GpuTemp,
            GpuFreq = data.GpuFreq,
            GpuFan = data.GpuFan,
            RamTemp = data.RamTemp,
            RamFreq = data.RamFreq,
            DiskTemp = data.DiskTemp,
            Flags = Convert.ToUInt16(OrganizeTftShow(), 2),
            RefreshPeriod = Settings.Default.SwitchingSpeed * 1000
        }));
    }

    /// <summary>
    /// For each PnP entity whose DeviceID contains the fixed id, calls WMI Disable, waits 1 s, then
    /// calls Enable, logging each return value. A ManagementException is logged for that device and
    /// the loop moves on to the next one. Other exceptions reach the caller.
    /// </summary>
    public void ResetUSB()
    {
        // USB设备的DeviceInstanceId
        var deviceInstanceId = "VID_1A40&PID_0101";

        using (var searcher =
               new ManagementObjectSearcher($"SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '%{deviceInstanceId}%'"))
        {
            foreach (ManagementObject device in searcher.Get())
            {
                var deviceName = device.GetPropertyValue("DeviceID").ToString();
                Console.WriteLine("Found USB device: " + deviceName);

                try
                {
                    // 禁用设备
                    var disableParams = device.GetMethodParameters("Disable");
                    if ((uint)device.InvokeMethod("Disable", disableParams, null)["ReturnValue"] == 0)
                        Console.WriteLine("USB device disabled");
                    else
                        Console.WriteLine("Failed to disable USB device");

                    // 暂停一段时间，模拟物理拔插过程
                    Thread.Sleep(1000);

                    // 重新启用设备
                    var enableParams = device.GetMethodParameters("Enable");
                    if ((uint)device.InvokeMethod("Enable", enableParams, null)["ReturnValue"] == 0)
                        Console.WriteLine("USB device enabled");
                    else
                        Console.WriteLine("Failed to enable USB device");
                }
                catch (ManagementException ex)
                {
                    Console.WriteLine("Error: " + ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// Runs on the tick worker. Without an open port it searches PnP entities whose caption holds
    /// "(COM", keeps those whose DeviceID contains the fixed id, takes COMn from the caption, then
    /// opens the port and syncs the time. With an open port it sends CloseTFT on each tick while
    /// SwitchTog is off, and a time sync every 500 ticks, about 1000 s at 2 s per tick.
    /// </summary>
    public void CheckPort()
    {
        if (ModernStandby)
        {
            CloseSerialPort();
            return;
        }
        //不存在串口
        if (_serialPort == null || !_serialPort.IsOpen)
        {
            var VID = "VID_0416&PID_90A1";
            using var searcher =
                new ManagementObjectSearcher(@"SELECT * FROM Win32_PnPEntity WHERE Caption LIKE '%(COM%'");
            using var hardInfos = searcher.Get();
            foreach (ManagementObject hardInfo in hardInfos)
                if (hardInfo["DeviceID"].ToString().Contains(VID))
                {
                    var regex = new Regex(@"COM\d+");
                    var match = regex.Match(hardInfo["Caption"].ToString());
                    // Match never returns null. A failed match shows up as an empty Groups[0].
                    if (match != null && match.Groups[0].ToString() != string.Empty)
                    {
                        // Checked again for each match, so only the first matching device opens
                        // the port.
                        if (_serialPort == null || !_serialPort.IsOpen)
                        {
                            portName = match.Groups[0].ToString();
                            OpenSerialPort(match.Groups[0].ToString());
                            SyncTime();
                        }
                    }
                }
        }
        else
        {
            if (!Settings.Default.SwitchTog)
                CloseTFT();
            if (string.IsNullOrEmpty(portName))
                OpenSerialPort(portName);
            // Keeps the counter far below int.MaxValue (2147483647), so the increment cannot wrap.
            if (NumberofTimes > 1000000000)
                NumberofTimes = 0;
            if (NumberofTimes == 0 || NumberofTimes % 500 == 0)
            {
                SyncTime();
            }

            NumberofTimes++;
        }
    }

    #endregion


    /// <summary>
    /// CommandParameter is parsed as an int: 1 minimizes and 2 shuts down. Commands 3 to 8 swap the
    /// content page, but only when that page type is not already showing. A non-numeric parameter
    /// throws and is swallowed.
    /// </summary>
    private void Handle(object sender, RoutedEventArgs e)
    {
        try
        {
            var command = int.Parse((sender as Button)!.CommandParameter.ToString()!);
            if (command == 1) WindowState = WindowState.Minimized;
            if (command == 2)
            {
                // Shutdown order: stop the slideshow thread, stop the SDK as RemoveSDK does, send
                // the 0x0A frame while the port is still open, then close the window and end the
                // application.
                th?.Abort();
                App._shouldStop = true;
                Thread.Sleep(100);
                App.pSDK.Close();
                App.pSDK.DestroyInstance();
                CloseTFT();
                Close();
                System.Windows.Application.Current.Shutdown();
            }

            if (command == 3 && XC.Content.GetType() != typeof(HardwareCheck))
            {
                var hardwareCheck = new HardwareCheck();
                XC.Content = hardwareCheck;
                // A fresh HardwareCheck needs display rebound, otherwise the ticks would keep
                // updating the page that is no longer shown.
                display = hardwareCheck.SetUIValue;
            }

            if (command == 4 && XC.Content.GetType() != typeof(HandwareInfo)) XC.Content = new HandwareInfo();

            // Puts back the one kept TFT instance rather than a new page.
            if (command == 5 && XC.Content.GetType() != typeof(TFT)) XC.Content = tft;

            if (command == 6 && XC.Content.GetType() != typeof(ElePhoto)) XC.Content = new ElePhoto();

            if (command == 7 && XC.Content.GetType() != typeof(DiyBackgroud)) XC.Content = new DiyBackgroud();

            if (command == 8 && XC.Content.GetType() != typeof(SystemSetting)) XC.Content = new SystemSetting();
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Builds a fresh ComputerParameter from the SDK. It reads total usage and power first, then
    /// walks every device and sensor class, mapping sensors by name. A later sensor or device
    /// overwrites what an earlier one set, and fields no sensor matched stay null until
    /// SetDefaultValues turns them into "0".
    /// </summary>
    public void ReadComputerBySdk()
    {
        computerParameter = new ComputerParameter();
        int ignoredIndex = 0;
        string sensorName = "";
        int sensorId = 0;
        int sensorFlags = 0;
        float value = 0f;
        float minValue = 0f;
        float maxValue = 0f;
        // 获取CPU使用率
        var sensorValue = App.pSDK.GetSensorTypeValue((int)CPUIDSDK_SENSOR_TYPE.SE_Usage, ref ignoredIndex, ref ignoredIndex);
        // A negative reading is skipped. Otherwise the value is stored with one decimal.
        if (Math.Round(sensorValue) >= 0)
            computerParameter.CpuUsage = Convert.ToString(Math.Round(sensorValue, 1));

        // 获取CPU功耗
        sensorValue = App.pSDK.GetSensorTypeValue((int)CPUIDSDK_SENSOR_TYPE.SE_Power, ref ignoredIndex, ref ignoredIndex);
        if (App.pSDK.IS_F_DEFINED(sensorValue))
            computerParameter.CpuPower = Convert.ToString(Math.Round(sensorValue, 1));

        var numOfDevices = App.pSDK.GetNumberOfDevices();
        for (var devInst = 0; devInst < numOfDevices; devInst++)
        {
            App.pSDK.GetDeviceName(devInst);
            var sensorCount = App.pSDK.GetNumberOfSensors(devInst, (int)SensorDeviceType.SDT_MAINBOARD);
            for (var sensorIndex = 0; sensorIndex < sensorCount; sensorIndex++)
            {
                var found = App.pSDK.GetSensorInfos(devInst, sensorIndex, (int)SensorDeviceType.SDT_MAINBOARD,
                    ref sensorId, ref sensorName, ref sensorFlags, ref value, ref minValue, ref maxValue);

                // Readings at -CPUIDSDK.MAX_FLOAT or below are skipped. A mainboard sensor named
                // "GPU" sets GpuPower with two decimals, which the power loop further down may
                // overwrite.
                if (found && value > -CPUIDSDK.MAX_FLOAT)
                {
                    var rounded = Convert.ToString(Math.Round(value, 2));
                    if (sensorName == "GPU") computerParameter.GpuPower = rounded;
                }
            }

            sensorCount = App.pSDK.GetNumberOfSensors(devInst, (int)SensorDeviceType.SDT_CPU);
            for (var sensorIndex = 0; sensorIndex < sensorCount; sensorIndex++)
            {
                var found = App.pSDK.GetSensorInfos(devInst, sensorIndex, (int)SensorDeviceType.SDT_CPU,
                    ref sensorId, ref sensorName, ref sensorFlags, ref value, ref minValue, ref maxValue);

                if (found && App.pSDK.IS_F_DEFINED(value))
                {
                    var rounded = Convert.ToString(Math.Round(value));
                    if (sensorName == "Package") computerParameter.CpuTemp = rounded;

                    // A temperature sensor whose name contains "E-Cores" also fills GpuTemp, just
                    // as "GPU" does.
                    if (sensorName == "GPU" || sensorName.Contains("E-Cores")) computerParameter.GpuTemp = rounded;

                    // With a "RamTemp" key in monitor, "Core" no longer sets RamTemp, but "TMPIN2"
                    // still does. A "DiskTemp" key likewise blocks "Assembly".
                    if (sensorName == "Core" && !monitor.ContainsKey("RamTemp")) computerParameter.RamTemp = rounded;
                    if (sensorName == "TMPIN2") computerParameter.RamTemp = rounded;

                    if (sensorName == "Assembly" && !monitor.ContainsKey("DiskTemp")) computerParameter.DiskTemp = rounded;
                }
            }

            sensorCount = App.pSDK.GetNumberOfSensors(devInst, (int)SensorDeviceType.SDT_FAN);
            for (var sensorIndex = 0; sensorIndex < sensorCount; sensorIndex++)
            {
                var found = App.pSDK.GetSensorInfos(devInst, sensorIndex, (int)SensorDeviceType.SDT_FAN,
                    ref sensorId, ref sensorName, ref sensorFlags, ref value, ref minValue, ref maxValue);

                if (found && Math.Round(value) >= 0)
                {
                    // FANIN1 alone feeds both fan fields, so CpuFan and GpuFan always match when
                    // it is found.
                    if (sensorName == "FANIN1")
                    {
                        var rounded = Convert.ToString(Math.Round(value));
                        computerParameter.CpuFan = rounded;
                        computerParameter.GpuFan = rounded;
                    }
                }
            }

            sensorCount = App.pSDK.GetNumberOfSensors(devInst, (int)SensorDeviceType.SDT_CLOCK);
            for (var sensorIndex = 0; sensorIndex < sensorCount; sensorIndex++)
            {
                var found = App.pSDK.GetSensorInfos(devInst, sensorIndex, (int)SensorDeviceType.SDT_CLOCK,
                    ref sensorId, ref sensorName, ref sensorFlags, ref value, ref minValue, ref maxValue);

                // With a "GpuFreq" key in monitor, only "Graphics" clocks are skipped. All other
                // clock sensors are still read.
                if (!monitor.ContainsKey("GpuFreq") || sensorName != "Graphics")
                    if (found && value > 0)
                    {
                        var rounded = Convert.ToString(Math.Round(value, 1));
                        // "Cores" contains "Core", so a clock named "Cores" sets both CpuFreq and
                        // GpuFreq.
                        if (sensorName.Contains("Core")) computerParameter.CpuFreq = rounded;

                        if (sensorName == "Graphics") computerParameter.GpuFreq = rounded;
                        //合盘gpu频率
                        if (sensorName == "Cores") computerParameter.GpuFreq = rounded;
                    }
            }

            sensorCount = App.pSDK.GetNumberOfSensors(devInst, (int)SensorDeviceType.SDT_LOAD);
            for (var sensorIndex = 0; sensorIndex < sensorCount; sensorIndex++)
            {
                var found = App.pSDK.GetSensorInfos(devInst, sensorIndex, (int)SensorDeviceType.SDT_LOAD,
                    ref sensorId, ref sensorName, ref sensorFlags, ref value, ref minValue, ref maxValue);

                if (found && Math.Round(value) >= 0)
                {
                    var rounded = Convert.ToString(Math.Round(value));
                    if (sensorName == "System Memory") computerParameter.RamUsage = rounded;

                    if (sensorName == "GPU") computerParameter.GpuUsage = rounded;
                    if (sensorName.Contains("Activity")) computerParameter.DiskUsage = rounded;
                }
            }

            sensorCount = App.pSDK.GetNumberOfSensors(devInst, (int)SensorDeviceType.SDT_POWER);
            for (var sensorIndex = 0; sensorIndex < sensorCount; sensorIndex++)
            {
                var found = App.pSDK.GetSensorInfos(devInst, sensorIndex, (int)SensorDeviceType.SDT_POWER,
                    ref sensorId, ref sensorName, ref sensorFlags, ref value, ref minValue, ref maxValue);

                //gpu是空，获取GT1-GT3功耗
                if (found && value > 0)
                {
                    var rounded = Convert.ToString(Math.Round(value, 1));
                    // Any power sensor whose name contains "GT", or one named "Cores", overwrites
                    // the GpuPower set in the mainboard loop.
                    if (sensorName.Contains("GT")) computerParameter.GpuPower = rounded;
                    if (sensorName == "Cores") computerParameter.GpuPower = rounded;
                }
            }
        }
    }


    /// <summary>
    /// Clicking the tray icon shows the hidden window again and restores it from minimized.
    /// </summary>
    private void NotifyIcon_Click(object? sender, EventArgs e)
    {
        Show();
        WindowState = WindowState.Normal;
    }

    /// <summary>
    /// Minimizing hides the window, so only the tray icon remains. A HardwareCheck page is swapped
    /// for a new TFT page on the way out.
    /// </summary>
    private void Window_StateChanged(object sender, EventArgs e)
    {
        if (WindowState == WindowState.Minimized)
        {
            if (XC.Content.GetType() == typeof(HardwareCheck)) XC.Content = new TFT();
            Hide();
        }
    }

    /// <summary>
    /// Returns the first name from SerialPort.GetPortNames for which GetDeviceId gives a non-empty
    /// string. It returns null when there are no ports or none gives one.
    /// </summary>
    public string? FindPortByVID(string vid)
    {
        foreach (var port in SerialPort.GetPortNames())
            if (!string.IsNullOrEmpty(GetDeviceId(port, vid)))
                return port;
        return null;
    }

    /// <summary>
    /// Walks HKLM\SYSTEM\CurrentControlSet\Enum\USB two levels deep. It returns the name of the
    /// last instance subkey whose full key path contains vid, or "" when none matches or any
    /// registry access throws.
    /// </summary>
    private string GetDeviceId(string portName, string vid)
    {
        var deviceId = "";
        try
        {
            var usbRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB");
            if (usbRegKey != null)
                foreach (var vidKey in usbRegKey.GetSubKeyNames())
                {
                    var vidRegKey = usbRegKey.OpenSubKey(vidKey);
                    if (vidRegKey != null)
                        foreach (var pidKey in vidRegKey.GetSubKeyNames())
                        {
                            var pidRegKey = vidRegKey.OpenSubKey(pidKey);
                            if (pidRegKey != null)
                            {
                                var devicePath = pidRegKey.Name;
                                if (!string.IsNullOrEmpty(devicePath))
                                    if (devicePath.Contains(vid))
                                        deviceId = pidKey;
                            }
                        }
                }
        }
        catch (Exception ex)
        {
        }

        return deviceId;
    }

    /// <summary>
    /// Adds a tray icon loaded from Monitor.ico in the current directory. Setting the window to
    /// minimized then runs Window_StateChanged, which hides it, so the app starts in the tray.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        notifyIcon = new FormsNotifyIcon();
        notifyIcon.Icon = new Icon("Monitor.ico");
        notifyIcon.Visible = true;
        notifyIcon.Click += NotifyIcon_Click;
        WindowState = WindowState.Minimized;
        ShowInTaskbar = false;
    }

    public void CreateSdk()
    {
    }

    /// <summary>
    /// Minimizing triggers Window_StateChanged, which hides the window to the tray.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        WindowState = WindowState.Minimized;
    }
}
