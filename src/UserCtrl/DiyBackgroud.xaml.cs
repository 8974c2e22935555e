/*
 * Lets the user pick a 960×376 JPEG from the application's background folder, preview it, and send
 * it to the device over MainWindow's shared serial port. Handle serves two buttons, told apart by
 * their CommandParameter. Command 1 checks a chosen file and records it in ImgPath; command 2
 * reads ImgPath, so command 1 must succeed before command 2 does anything. The upload converts the
 * image to RGB565 on a worker thread and sends a start packet, then a 16-byte command carrying a
 * packed image header, then the pixels in 50-byte chunks tagged with their offsets, then an end
 * packet. A reply is awaited after every packet except the end packet.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using MiniScreenProject.Properties;

namespace MiniScreenProject.UserCtrl
{
    /// <summary>
    /// DiyBackgroud.xaml 的交互逻辑
    /// </summary>
    public partial class DiyBackgroud : UserControl
    {
        /// <summary>
        /// Stays empty until a file passes both checks in command 1; command 2 and IsShowLoad read
        /// it as the image to send or show.
        /// </summary>
        private string ImgPath = "";

        public DiyBackgroud()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 将Bitmap转换为RGB565的byte数组
        /// </summary>
        private static byte[] GetRGB565ByteArray(Bitmap image)
        {
            // Reads each pixel with GetPixel, row by row from the top, so the output is
            // width*height*2 bytes in scan order.
            var width = image.Width;
            var height = image.Height;

            var rgb565Array = new byte[width * height * 2]; // 每个像素占2个字节
            var index = 0;

            for (var y = 0; y < height; y++)
            for (var x = 0; x < width; x++)
            {
                var pixel = image.GetPixel(x, y);

                // 转换为 RGB565
                var r = pixel.R >> 3; // R: 5 位
                var g = pixel.G >> 2; // G: 6 位
                var b = pixel.B >> 3; // B: 5 位

                // Keeps the top 5, 6 and 5 bits of R, G and B. For example, (255,128,0) gives
                // r=31, g=32, b=0, so 31<<11 | 32<<5 = 0xFC00, which is stored as 00 FC.
                var rgb565 = (ushort)((r << 11) | (g << 5) | b);

                rgb565Array[index++] = (byte)(rgb565 & 0xFF); // 将低位字节放在前面
                rgb565Array[index++] = (byte)(rgb565 >> 8); // 将高位字节放在后面
            }

            return rgb565Array;
        }


        /// <summary>
        /// Copies the struct's marshalled layout through a temporary unmanaged buffer. For
        /// pdate_background_cmd_t that is 12 bytes: Flag, then the four single bytes, then area.
        /// </summary>
        public static byte[] StructToBytes<T>(T structObj) where T : struct
        {
            var size = Marshal.SizeOf(structObj);
            var arr = new byte[size];

            var structPtr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(structObj, structPtr, false);
            Marshal.Copy(structPtr, arr, 0, size);
            Marshal.FreeHGlobal(structPtr);
            return arr;
        }


        public byte[] ImageSourceToByteArray(ImageSource imageSource)
        {
            // Throws InvalidCastException if the source is not a BitmapSource; the result is the
            // frame re-encoded as JPEG bytes.
            var bitmapSource = (BitmapSource)imageSource;

            // 创建一个 JPEG 编码器
            var encoder = new JpegBitmapEncoder();

            // 添加 BitmapSource 到编码器
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

            // 将编码器的输出保存到 MemoryStream
            using (var memoryStream = new MemoryStream())
            {
                encoder.Save(memoryStream);

                return memoryStream.ToArray();
            }
        }

        private static byte[] ImageToByteArray(Bitmap image)
        {
            using (var stream = new MemoryStream())
            {
               
                // Re-encodes the GDI+ bitmap as JPEG rather than returning the original file
                // bytes.
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Its fields are only read as values and packed into 4 bytes by hand further down; the
        /// struct itself is never marshalled.
        /// </summary>
        private struct lv_img_header_t
        {
            public uint cf; // Color format: See `lv_img_color_format_t`
            public uint always_zero; // Used to be sure the header doesn't contain 0xFFFF
            public uint reserved;
            public uint w;
            public uint h;
        }


        /// <summary>
        /// 更新背景图片命令
        /// </summary>
        public struct pdate_background_cmd_t
        {
            /// <summary>
            /// Serialised through StructToBytes. Flag 0x55aa55aa comes out little-endian as AA 55
            /// AA 55, matching the lead-in of the other packets.
            /// </summary>
            public uint Flag;
            public byte CmdId;
            public byte Param;
            public byte Param1;
            public byte Param2;
            public uint area;
        }


        public void IsShowLoad(bool isShow)
        {
            // The new thread only hands its work to the UI dispatcher. When isShow is true,
            // ImgPath must hold an absolute file path, because new Uri throws on an empty or
            // relative string.
            var thread = new Thread(() =>
            {
                if (isShow)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var myBrush = new ImageBrush();

                        myBrush.ImageSource = new BitmapImage(new Uri(ImgPath));
                        CustomLoad.Background = myBrush;
                        CustomLoad.Visibility = Visibility.Visible;
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => { CustomLoad.Visibility = Visibility.Hidden; });
                }
            });
            thread.Start();
        }

        private void Handle(object sender, RoutedEventArgs e)
        {
            // Throws if the sender is not a Button or its CommandParameter is not an integer
            // string.
            var command = int.Parse((sender as Button).CommandParameter.ToString());
            if (command == 1)
            {
                Img.Visibility = Visibility.Visible;
                // The preview is cleared before the dialog opens, so a cancel or a rejected file
                // leaves it blank.
                Img.Source = null;
                var ofd = new OpenFileDialog
                {
                    InitialDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "background"),
                    Filter = "JPEG files (*.jpg)|*.jpg",
                    Multiselect = false
                };

                if (ofd.ShowDialog() == true)
                {
                    var path = ofd.FileName;

                    // This is a substring test on the full path, so any file whose path contains
                    // the background folder path passes.
                    if (!ofd.FileName.Contains(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "background")))
                    {
                        HandyControl.Controls.MessageBox.Show("请选择background文件下图片,暂不支持其它路径！");
                        return;
                    }

                    // The stream is disposed before BitmapImage reopens the file by its Uri, so
                    // the check does not hold the file open.
                    using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using var image = System.Drawing.Image.FromStream(stream);
                        // These dimensions must match the fixed w and h used in the upload,
                        // because the device is told the size rather than reading it from the
                        // file.
                        if (image.Width != 960 || image.Height != 376)
                        {
                            HandyControl.Controls.MessageBox.Show("图片分辨率必须为960*376！");
                            return;
                        }
                    }

                    Img.Source = new BitmapImage(new Uri(path));

                    // ImgPath is set only after both checks pass, so a rejected pick keeps the
                    // previous path.
                    ImgPath = ofd.FileName;
                }
            }

            if (command == 2)
            {
                if (string.IsNullOrEmpty(ImgPath))
                {
                    MessageBox.Show(
                        "请选择一张分辨率为960-376的图片！");
                    return;
                }


                if (MainWindow._serialPort == null || !MainWindow._serialPort.IsOpen)
                {
                    MessageBox.Show(
                        "设备未连接，请连接后再试！");
                    return;
                }

                // The preview is swapped for the overlay on the UI thread before the worker
                // starts.
                Img.Visibility = Visibility.Hidden;
                CustomLoad.Visibility = Visibility.Visible;
                var myBrush = new ImageBrush();

                myBrush.ImageSource = new BitmapImage(new Uri(ImgPath));
                CustomLoad.Background = myBrush;

                Task.Run(() =>
                {
                    // The 2 s delay lets the loading overlay render. The transfer then runs on this
                    // worker thread, so the window stays responsive; the controls and messages are
                    // handed to the dispatcher, and the overlay goes again on every way out.
                    Thread.Sleep(2000);
                    try
                    {
                        // The locks keep the slideshow and MainWindow's own frames out of the
                        // transfer.
                        lock (MainWindow.lockObject)
                        lock (MainWindow.portLock)
                        using (FileStream stream = new FileStream(ImgPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            using var image = System.Drawing.Image.FromStream(stream);
                            // The file is read again, so a file replaced since it was picked is
                            // checked afresh. The return here still runs the finally block.
                            if (image.Width != 960 || image.Height != 376)
                            {
                                Dispatcher.BeginInvoke(new Action(() => HandyControl.Controls.MessageBox.Show("图片分辨率必须为960*376！")));
                                return;
                            }

                            using var bitmap = new Bitmap(image);

                            var rgbArray = GetRGB565ByteArray(bitmap);

                            // 960*376*2 = 721920, which is the byte length of rgbArray and the
                            // area value sent to the device.
                            var w = 960u;
                            var h = 376u;

                            var pdateCmdT = new pdate_background_cmd_t
                            {
                                Flag = 0x55aa55aa,
                                CmdId = 0x01,
                                Param = 0x00,
                                Param1 = 0x00,
                                Param2 = 0x00,
                                area = w * h * 2
                            };


                            var startPacket = new List<byte>
                                { 0xAA, 0x55, 0xAA, 0x55, 0x02, 0x00, 0x00, 0x00, 0x00 };

                            // This 9-byte packet opens the transfer, and the device must
                            // acknowledge it before the header is sent. The end packet at the
                            // bottom differs only in its sixth byte (0x01). Each reply is read
                            // whole; one that does not come within the port's ReadTimeout throws.
                            MainWindow._serialPort.Write(startPacket.ToArray(), 0, startPacket.Count);
                            MainWindow._serialPort.ReadByte();
                            MainWindow._serialPort.ReadExisting();

                            var header = new lv_img_header_t
                            {
                                cf = 0x04,
                                always_zero = 0,
                                reserved = 0,
                                h = h,
                                w = w
                            };

                            var bytes = new byte[4];
                            // Packs cf into bits 0-4, always_zero into bits 5-7, reserved into
                            // bits 8-9, w into bits 10-20 and h into bits 21-31 of a little-endian
                            // word. With cf=4, w=960 and h=376 the bytes are 04 00 0F 2F.
                            bytes[0] = (byte)(header.cf | (header.always_zero << 5) | (header.reserved << 8));
                            bytes[1] = (byte)((header.reserved >> 2) | (header.w << 2));
                            bytes[2] = (byte)((header.w >> 6) | (header.h << 5));
                            bytes[3] = (byte)(header.h >> 3);


                            var data = StructToBytes(pdateCmdT).ToList();

                            // Places the 4 header bytes after Flag and the four command bytes,
                            // ahead of area, giving 16 bytes in all.
                            data.InsertRange(8, bytes);

                            // 发送数据到设备
                            MainWindow._serialPort.Write(data.ToArray(), 0, data.Count);
                            MainWindow._serialPort.ReadByte();
                            MainWindow._serialPort.ReadExisting();

                            // 721920 bytes in 50-byte chunks make 14439 packets; the last one
                            // carries 20 bytes.
                            var packetSize = 50;

                            for (var i = 0; i < rgbArray.Length;)
                            {
                                var imagePacket = new List<byte>
                                    { 0xAA, 0x55, 0xAA, 0x55, 0x07, 0x00, 0x00, 0x00 };

                                // The offset is the byte index into rgbArray, sent as a 4-byte int
                                // in the machine's byte order. Each full packet is 8+4+50 = 62
                                // bytes.
                                var offsetBytes = BitConverter.GetBytes(i);

                                imagePacket.AddRange(offsetBytes);

                                var size = Math.Min(packetSize, rgbArray.Length - i);

                                var dataChunk = new byte[size];
                                Array.Copy(rgbArray, i, dataChunk, 0, size);

                                imagePacket.AddRange(dataChunk);

                                // 发送数据到设备
                                MainWindow._serialPort.Write(imagePacket.ToArray(), 0, imagePacket.Count);

                                MainWindow._serialPort.ReadByte();
                                MainWindow._serialPort.ReadExisting();

                                // Stepping by the full chunk size ends the loop right after the
                                // short final chunk, because i then passes the array length.
                                i += packetSize;
                            }


                            // No reply is read for this packet, unlike the earlier ones.
                            var endList = new List<byte>
                                { 0xAA, 0x55, 0xAA, 0x55, 0x02, 0x01, 0x00, 0x00, 0x00 }; // 结束图片传输
                            // 发送数据到设备
                            MainWindow._serialPort.Write(endList.ToArray(), 0, endList.Count);


                            // Only the path is stored here, and only after the end packet has
                            // been written; it is saved, so the port re-uploads it after a restart.
                            Settings.Default.DiyBackground = ImgPath;
                            // Saved only if every earlier write and read succeeded, because any
                            // exception jumps to the catch and skips this step.
                            Settings.Default.Save();
                            Dispatcher.BeginInvoke(new Action(() => MessageBox.Show("设置保存成功，请在2.86寸TFT彩屏上查看效果！")));
                        }
                    }
                    catch (Exception ex)
                    {
                        // This catches port timeouts, I/O failures and image load errors alike;
                        // the settings keep their previous path.
                        Dispatcher.BeginInvoke(new Action(() => MessageBox.Show("设置保存失败：" + ex.Message)));
                    }
                    finally
                    {
                        // Invoke blocks the worker until the preview is visible again, so the task
                        // completes only after the UI has been restored.
                        Dispatcher.Invoke(() =>
                        {
                            Img.Visibility = Visibility.Visible;
                            CustomLoad.Visibility = Visibility.Hidden;
                        });
                    }
                });
            }
        }
    }
}
