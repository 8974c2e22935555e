/*
 * Shows an album slideshow on this control and sends single images to a device over the serial
 * port. The album list starts as the jpg files in the temp folder under the program directory.
 * Handle lets the user pick 960 x 376 jpg files and then copies them into temp, and Timer_Tick
 * cycles through the list into Img2 every two seconds. SelectFolder checks a whole folder and, for
 * each image, sets ImgPath and calls sendPicture, which turns the image into RGB565 bytes and
 * streams them through MainWindow._serialPort, reading a reply after each write. The album toggle
 * is saved in Settings.Default, and Handle refuses to save a new album while it is on.
 */
using HandyControl.Controls;
using Microsoft.Win32;
using MiniScreenProject.Properties;
using MiniScreenProject.UserCtrl;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = HandyControl.Controls.MessageBox;

namespace MiniScreenProject.UserCtrl
{
    /// <summary>
    /// ElePhoto.xaml 的交互逻辑
    /// </summary>
    public partial class ElePhoto : UserControl
    {
        #region 变量区域
        /// <summary>
        /// Path of the image that sendPicture reads; SelectFolder sets it before each call.
        /// </summary>
        private string ImgPath = "";
        /// <summary>
        /// Replaced as a whole and never edited in place: the constructor and a Handle save fill it
        /// from temp's jpg files, and a Handle pick fills it from the chosen files before they are
        /// saved.
        /// </summary>
        private List<string> imagePaths; // 存储所有图片路径
        /// <summary>
        /// Index of the next image Timer_Tick shows. It is reset to 0 whenever imagePaths is
        /// replaced, so it starts inside the new list.
        /// </summary>
        private int currentIndex = 0; // 当前显示的图片索引
        private List<byte> DefaultHeart = new List<byte>() { 0xaa, 0x55, 0xaa, 0x55, 0x06, 0x00, 0x00, 0x00 };
        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread that created it.
        /// </summary>
        private DispatcherTimer timer;
        public ElePhoto()
        {
            InitializeComponent();
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(2); // 设置切换时间间隔
            timer.Tick += Timer_Tick;
            // Restores the toggle state that ElePhoneTog and UnElePhoneTog persist.
            ElePhotoTog.IsChecked = Settings.Default.ElePhoneTog;

            // Directory.GetFiles throws DirectoryNotFoundException if temp does not exist yet; the
            // folder is created by the save branch of Handle.
            string[] paths = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp"), "*.jpg");
            imagePaths = paths.ToList();
            // The first image appears only after one full 2 s interval.
            timer.Start(); // 启动定时器
        }
        
        /// <summary>
        /// The index wraps with a modulo: with 3 images it runs 0, 1, 2, 0, and so on.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // 切换图片
            Task.Run(() =>
            {
                // Task.Run goes straight back to the UI thread through Dispatcher.Invoke, so the
                // control access and the index update all run on the UI thread, one call at a
                // time.
                Dispatcher.Invoke(() =>
                {
                    // An empty or absent album leaves whatever Img2 already shows.
                    if (imagePaths == null || imagePaths.Count < 1) return;
                    Img.Visibility = Visibility.Collapsed; Img2.Visibility = Visibility.Visible;
                    // Guards against an index left past the end of the list.
                    if (currentIndex > imagePaths.Count - 1) return;
                    string imagePath = imagePaths[currentIndex];
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(imagePath, UriKind.Absolute);
                    Img2.Source = bitmap;
                    // 图片加载完成后立即释放
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    // 更新当前索引，确保循环显示所有图片
                    currentIndex = (currentIndex + 1) % imagePaths.Count;
                });
            });
        }

        #endregion

        #region 自定义处理句柄
        /// <summary>
        /// Value _lopen returns when the file cannot be opened.
        /// </summary>
        public static readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        /// <summary>
        /// OR-ed together in IsFileOccupied: open for reading and writing without denying sharing
        /// to others.
        /// </summary>
        public const int OF_READWRITE = 2;
        public const int OF_SHARE_DENY_NONE = 0x00000040;

        [DllImport("kernel32.dll")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Returns true whenever _lopen fails, which also covers a missing file or a lack of
        /// access, not only a file another process holds open.
        /// </summary>
        public static bool IsFileOccupied(string filePath)
        {
            IntPtr vHandle = _lopen(filePath, OF_READWRITE | OF_SHARE_DENY_NONE);
            CloseHandle(vHandle);
            return vHandle == HFILE_ERROR;
        }
        #endregion

        #region 文件选择 添加致删除文件
        /// <summary>
        /// The button's CommandParameter picks the action: 1 chooses new images into memory, 2
        /// writes the current list into the temp folder.
        /// </summary>
        private void Handle(object sender, RoutedEventArgs e)
        {
            // A parameter that is not an integer makes int.Parse throw FormatException.
            int command = int.Parse((sender as Button).CommandParameter.ToString());
            if (command == 1)
            {
                OpenFileDialog fileDialog = new OpenFileDialog()//openfiledia实例化一个弹出式窗口
                {
                    Filter = "JPEG files|*.jpg",
                    Multiselect = true
                };
                if (fileDialog.ShowDialog() == true)
                {
                    string[] fileNames = fileDialog.FileNames;
                    for (int i = 0; i < fileNames.Length; i++)
                    {
                        // The match ignores case, and one such name rejects the whole selection
                        // before anything changes.
                        if (fileNames[i].ToLower().Contains("hc_background_"))
                        {
                            MessageBox.Show($"选择的图片【{fileNames[i]}】是自定义背景素材不能作为相册数据！");
                            return;
                        }
                    }
                    // The preview switch happens before the size checks, so it stays switched even
                    // when a check fails.
                    Img.Visibility = Visibility.Collapsed; Img2.Visibility = Visibility.Visible;
                    // The first file that is not exactly 960 x 376 ends the method, and imagePaths
                    // keeps its old value.
                    foreach (string path in fileNames)
                    {
                        using (System.Drawing.Image image = System.Drawing.Image.FromFile(path))
                        {
                            int imageWidth = image.Width;
                            int imageHeight = image.Height;
                            if (imageWidth != 960 || imageHeight != 376)
                            {
                                MessageBox.Show($"选择的图片【{path}】不符合规范，图片分辨率必须为：960 x 376！");
                                return;
                            }
                        }
                    }

                    // At this point the picks are the album in memory only. They reach temp only
                    // when command 2 runs.
                    imagePaths=fileNames.ToList();
                    currentIndex = 0;
                }
            }
            if (command == 2)
            {
                // While album mode is on, the temp folder is not rewritten.
                if (ElePhotoTog.IsChecked == true)
                {
                    MessageBox.Show("相册模式下不允许更改相册,请先关闭相册模式！");
                    return;
                }
                // Needs a list from a pick or from temp; otherwise it asks for images first.
                if (imagePaths!=null&&imagePaths.Count>0)
                {
                    if (System.Windows.MessageBox.Show("重新定义相册会覆盖原有图片，请确认是否执行操作?", "温馨提示：", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        // 指定第一个文件夹的路径
                        string folderPath1 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");
                        // A missing temp folder is created with a FullControl rule for the
                        // Everyone group.
                        if (!Directory.Exists(folderPath1))
                        {
                            // 创建DirectorySecurity对象，并设置访问规则
                            DirectorySecurity folderSecurity = new DirectorySecurity();
                            folderSecurity.AddAccessRule(new FileSystemAccessRule("Everyone", FileSystemRights.FullControl, AccessControlType.Allow));

                            // 创建文件夹，并设置访问规则
                            Directory.CreateDirectory(folderPath1, folderSecurity);
                        }
                        // 清空第一个文件夹的原有内容
                        string[] filesInFolder1 = Directory.GetFiles(folderPath1, "*.jpg");

                        // 创建文件夹对象
                        DirectoryInfo directoryInfo = new DirectoryInfo(folderPath1);

                        // 获取文件夹下的所有文件，并逐个删除
                        foreach (FileInfo file in directoryInfo.GetFiles())
                        {
                            // Every file in temp is removed, not only jpg files. Files that
                            // IsFileOccupied reports as occupied, and the picked ones that are
                            // already in temp, are left in place.
                            if (!IsFileOccupied(file.FullName) && !imagePaths.Contains(file.FullName))
                            {
                                file.Delete();
                            }
                        }

                        // 拷贝新的图片到第一个文件夹
                        foreach (string image in imagePaths)
                        {
                            // Files that IsFileOccupied reports as occupied are skipped without a
                            // message.
                            if (!IsFileOccupied(image))
                            {
                                string filename = Path.GetFileName(image);

                                string destFile = Path.Combine(folderPath1, filename);

                                // Copies are keyed by file name only. Two picks with the same name
                                // from different folders leave one file, and the later one wins. A
                                // pick that is already in temp stays as it is.
                                if (destFile != image)
                                    File.Copy(image, destFile, true); // 将图片文件拷贝到文件夹中
                            }
                        }
                        // Reloading from temp makes the list point at the copies. It also picks up
                        // any jpg that stayed in temp because it was reported as occupied.
                        string[] paths = Directory.GetFiles(folderPath1, "*.jpg");

                        imagePaths = paths.ToList();
                        currentIndex = 0;

                        MessageBox.Show("保存成功！");
                    }
                    
                }
                else
                    MessageBox.Show("请先选择图片！");
            }

        }
        #endregion

        #region 设备发送图片
        /// <summary>
        /// Reads pixels row by row, left to right, and writes two bytes per pixel, low byte first.
        /// Example: pixel (255, 128, 64) gives r=31, g=32, b=8, which is 0xFC08, stored as 0x08
        /// then 0xFC.
        /// </summary>
        private static byte[] GetRGB565ByteArray(System.Drawing.Bitmap image)
        {
            int width = image.Width;
            int height = image.Height;

            // For a 960 x 376 image this is 721,920 bytes.
            byte[] byteArray = new byte[width * height * 2];
            int index = 0;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    System.Drawing.Color pixel = image.GetPixel(x, y);

                    // Keeps the top 5 bits of red and blue and the top 6 of green, the widths of
                    // RGB565.
                    int r = pixel.R >> 3;
                    int g = pixel.G >> 2;
                    int b = pixel.B >> 3;

                    ushort rgb565 = (ushort)((r << 11) | (g << 5) | b);
                    byteArray[index++] = (byte)(rgb565 & 0xFF);
                    byteArray[index++] = (byte)((rgb565 >> 8) & 0xFF);
                }
            }

            return byteArray;
        }
        /// <summary>
        /// Marshals to 12 bytes: Flag at offset 0, the four byte fields at 4 to 7, and area at 8.
        /// </summary>
        public struct pdate_background_cmd_t
        {
            public uint Flag;//接口标识符
            public byte CmdId;//命令ID
            public byte Param;
            public byte Param1;
            public byte Param2;
            public uint area;//发送图片大小
        }
        /// <summary>
        /// sendPicture packs these fields into four bytes by hand instead of marshalling the
        /// struct.
        /// </summary>
        private struct lv_img_header_t
        {
            public uint cf;          /*< Color format: See `lv_color_format_t`*/
            public uint always_zero; /*< It the upper bits of the first byte. Always zero to look like a
                           non-printable character*/
            public uint reserved;    /*< Reserved to be used later*/

            public uint w; /*< Width  of the image map*/
            public uint h; /*< Height of the image map*/

        };
        /// <summary>
        /// Copies the struct through an unmanaged buffer using its marshalled layout, and the
        /// buffer is freed before returning. On x86 and x64, multi-byte fields come out
        /// little-endian: 0x55AA55AA becomes AA 55 AA 55.
        /// </summary>
        public static byte[] StructToBytes<T>(T structObj) where T : struct
        {
            int size = Marshal.SizeOf(structObj);
            byte[] bytes = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(structObj, ptr, false);
            Marshal.Copy(ptr, bytes, 0, size);
            Marshal.FreeHGlobal(ptr);

            return bytes;
        }
        /// <summary>
        /// Returns the image encoded as JPEG bytes. The cast throws InvalidCastException if the
        /// source is not a BitmapSource.
        /// </summary>
        public byte[] ImageSourceToByteArray(ImageSource imageSource)
        {
            // 将ImageSource转换为BitmapSource类型
            BitmapSource bitmapSource = (BitmapSource)imageSource;

            // 创建JpegBitmapEncoder对象，并设置编码属性
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));

            // 将图像数据写入内存流
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
        /// <summary>
        /// Encodes a System.Drawing bitmap as JPEG into memory and returns the bytes.
        /// </summary>
        private static byte[] ImageToByteArray(System.Drawing.Bitmap image)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
        //图片路径赋值
        public void SelectFolder()
        {
            // Sending needs an open port, so without one nothing else is attempted.
            if (MainWindow._serialPort == null || !MainWindow._serialPort.IsOpen) { System.Windows.MessageBox.Show("设备未连接，请连接后再试！"); return; }
            System.Windows.Forms.FolderBrowserDialog openFileDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only jpg files directly in the chosen folder are taken, not those in subfolders.
                string[] jpgFiles = Directory.GetFiles(openFileDialog.SelectedPath, "*.jpg");

                if (jpgFiles.Length > 6)
                    System.Windows.MessageBox.Show("文件夹只能存在6张分辨率为960*376分辨率且格式为jpg的图片.", "错误提示：");
                // Every image is checked before any is sent, so one wrong size means no image is
                // sent at all.
                foreach (string jpgFile in jpgFiles)
                {

                    using (FileStream stream = new FileStream(jpgFile, FileMode.Open, FileAccess.Read))
                    {
                        using System.Drawing.Image img = System.Drawing.Image.FromStream(stream);
                        // 在这里可以对图片进行操作，例如获取图片的宽度和高度等
                        if (img.Width != 960 || img.Height != 376)
                        {
                            System.Windows.MessageBox.Show($"{jpgFile}图片分辨率必须为960*376！");
                            return;
                        }
                    }
                }

                // Images are sent one after another on the UI thread. Each sendPicture blocks the
                // window for the whole transfer and shows its own success box before the next
                // image starts.
                foreach (string jpgFile in jpgFiles)
                {
                    Img2.Source = new BitmapImage(new Uri(jpgFile));
                    ImgPath = jpgFile;
                    // A reply that does not come, or a port that goes away, ends the batch.
                    try
                    {
                        sendPicture();
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("设置保存失败：" + ex.Message);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Sends the image at ImgPath in four steps: a start command, a 16-byte descriptor, the
        /// pixel data in offset-tagged chunks, and a final command. After every write except the
        /// last, it waits for one reply byte and then discards whatever else has arrived.
        /// </summary>
        public void sendPicture()
        {
            Img2.Source = null;
            System.Windows.Media.ImageBrush brush = new System.Windows.Media.ImageBrush();
            // ImgPath must be an absolute path, because the Uri is built with UriKind.Absolute.
            brush.ImageSource = new BitmapImage(new Uri(this.ImgPath, UriKind.Absolute));
            System.Drawing.Bitmap bitmap;
            var imageSource = brush.ImageSource as BitmapImage;
            if (imageSource != null)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // Re-encoding as BMP in memory gives System.Drawing a stream it can read,
                    // whatever format the file was in.
                    BitmapEncoder encoder = new BmpBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(imageSource));
                    // 使用编码器保存图片
                    encoder.Save(stream);
                    // The copy is taken while the stream is still open, since a Bitmap reads from
                    // its stream for as long as it lives.
                    using (System.Drawing.Bitmap saved = new System.Drawing.Bitmap(stream))
                        bitmap = new System.Drawing.Bitmap(saved);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("设置保存失败，图像未转换成功！");
                return;
            }
            // The bitmap is disposed right after conversion, since only the RGB565 bytes are used
            // from here on.
            byte[] imageData = GetRGB565ByteArray(bitmap);
            bitmap.Dispose();
            // The size is fixed. imageData matches area only because SelectFolder has already
            // required 960 x 376.
            uint imageWidth = 960;
            uint imageHeight = 376;
            // Marshals to AA 55 AA 55 01 00 00 00, followed by area: 960 x 376 x 2 = 721,920 =
            // 0x000B0400, sent as 00 04 0B 00.
            pdate_background_cmd_t mybackground = new pdate_background_cmd_t()
            {
                Flag = 0x55AA55AA,
                CmdId = 1,
                Param = 0,
                Param1 = 0,
                Param2 = 0,
                area = imageWidth * imageHeight * 2,
            };
            // Nine bytes, written and acknowledged before the descriptor goes out. The 10 ms pause
            // follows the reply.
            var data1 = new List<byte>() { 0xaa, 0x55, 0xaa, 0x55, 0x02, 0x00, 0x00, 0x00, 0x00 };
            MainWindow._serialPort.Write(data1.ToArray(), 0, data1.Count);
            MainWindow._serialPort.ReadByte();
            MainWindow._serialPort.ReadExisting();
            Thread.Sleep(10);
            var header = new lv_img_header_t()
            {
                cf = 0x04,
                always_zero = 0x00,
                reserved = 0x00,
                h = imageHeight,
                w = imageWidth
            };
            // Packs the header as one 32-bit little-endian word: cf in bits 0 to 4, always_zero in
            // 5 to 7, reserved in 8 to 9, w in 10 to 20, h in 21 to 31. With w=960 and h=376 the
            // word is 0x2F0F0004, sent as 04 00 0F 2F. Widths or heights above 2047 do not fit.
            var headerBytes = new byte[4]
            {
                (byte)(header.cf | (header.always_zero << 5) | (header.reserved << 8)),
                (byte)((header.reserved >> 2) | (header.w << 2)),
                (byte)((header.w >> 6) | (header.h << 5)),
                (byte)(header.h >> 3)
            };

            var message = StructToBytes(mybackground).ToList();


            // The header goes between the first 8 bytes and area, making a 16-byte message.
            message.InsertRange(8, headerBytes);

            // Each write blocks the calling thread until some reply arrives, which is read whole;
            // with none within the port's ReadTimeout, ReadByte throws.
            MainWindow._serialPort.Write(message.ToArray(), 0, message.Count);
            MainWindow._serialPort.ReadByte();
            MainWindow._serialPort.ReadExisting();

            // 721,920 bytes in 59-byte chunks make 12,236 packets: 12,235 full ones and a last one
            // of 55 bytes.
            int buf_len = 59;//数据长度
            for (int offset = 0; offset < imageData.Length; offset += buf_len)
            {
                // Each packet is 8 fixed bytes, then the offset as a 4-byte int (BitConverter,
                // little-endian here), then up to 59 data bytes, so 71 bytes at most.
                var packet = new List<byte>() { 0xaa, 0x55, 0xaa, 0x55, 0x07, 0x00, 0x00, 0x00 };
                var offsetBytes = BitConverter.GetBytes(offset);
                packet.AddRange(offsetBytes);
                // Only the last chunk is shorter than buf_len.
                int len = Math.Min(buf_len, imageData.Length - offset);
                byte[] buffer = new byte[len];
                Array.Copy(imageData, offset, buffer, 0, len);
                packet.AddRange(buffer);
                MainWindow._serialPort.Write(packet.ToArray(), 0, packet.Count);
                Thread.Sleep(1);
                // Every chunk waits for its reply byte before the next one is sent.
                MainWindow._serialPort.ReadByte();
                MainWindow._serialPort.ReadExisting();
            }
            //放入更新缓存指令
            var updatemessage = new List<byte>() { 0xaa, 0x55, 0xaa, 0x55, 0x02, 0x01, 0x00, 0x00, 0x00 };
            // No reply is read after this last command.
            MainWindow._serialPort.Write(updatemessage.ToArray(), 0, updatemessage.Count);
            // Brings Img back into view once the transfer has finished.
            Img.Visibility = Visibility.Visible;
            System.Windows.MessageBox.Show("设置保存成功，请在2.86寸TFT彩屏上查看效果！");
        }

        #endregion

        #region 选择图片栏
        /// <summary>
        /// Only the first dropped file is previewed. The album list is not changed.
        /// </summary>
        private void EnterEvent(object sender, System.Windows.DragEventArgs e)
        {
            string[] files = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop, true);
            // Data that holds no files, such as text, previews nothing.
            if (files == null) return;
            string filename = files.FirstOrDefault();
            this.Img.Visibility = Visibility.Collapsed; this.Img2.Visibility = Visibility.Visible;
            Img2.Source = new BitmapImage(new Uri(@filename));//完整地址加载图片
        }
        /// <summary>
        /// The image path comes from the selector's ToolTip text, which must hold an absolute file
        /// path or URI.
        /// </summary>
        private void ImageSelect(object sender, RoutedEventArgs e)
        {
            var tip = (sender as HandyControl.Controls.ImageSelector).ToolTip;
            string path = tip.ToString();
            Img.Visibility = Visibility.Collapsed; Img2.Visibility = Visibility.Visible;
            Img2.Source = new BitmapImage(new Uri(@path));//完整地址加载图片
        }
        private void ImageSelected(object sender, MouseButtonEventArgs e)
        {

        }
        #endregion
        #region 打开图片方式
        /// <summary>
        /// Previews every jpg in the chosen folder without size checks. It neither changes the
        /// album list nor sends anything.
        /// </summary>
        public void OpenFolder()
        {
            System.Windows.Forms.FolderBrowserDialog openFileDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string[] jpgFiles = Directory.GetFiles(openFileDialog.SelectedPath, "*.jpg");
                Img.Visibility = Visibility.Collapsed; Img2.Visibility = Visibility.Visible;
                // The images follow each other every 3 s off the UI thread, so the window stays
                // responsive and shows each one.
                Task.Run(() =>
                {
                    foreach (string jpgFile in jpgFiles)
                    {
                        Thread.Sleep(3000);
                        Dispatcher.Invoke(() =>
                        {
                            BitmapImage bi = new BitmapImage(new Uri(jpgFile));

                            // 将BitmapImage设置为Image控件的Source
                            Img2.Source = bi;
                        });
                    }
                });
            }
        }
        #endregion
        #region 相册面板逻辑处理
        private void ElePhoneTog(object sender, RoutedEventArgs e)
        {
            // 获取执行文件所在的文件夹路径
            string folderPath1 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");
            string folderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp01");
            // 获取文件夹下的所有图片文件
            string[] filesInFolder1 = Directory.GetFiles(folderPath1, "*.jpg");
            if (filesInFolder1.Length < 1)
            {
                var filesInFolder2 = Directory.GetFiles(folderPath, "*.jpg");
            }

            // The saved state is what the constructor restores into ElePhotoTog.
            Settings.Default.ElePhoneTog = true;
            Settings.Default.Save();
        }

        private void UnElePhoneTog(object sender, RoutedEventArgs e)
        {
            // Clearing the setting lets Handle save a new album again.
            Settings.Default.ElePhoneTog = false;
            Settings.Default.Save();
        }
        #endregion
    }
}
