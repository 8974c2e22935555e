using System.Threading;
using System.Windows;
using CPUIDSDKWrapper;

namespace MiniScreenProject;

/// <summary>
///     Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    public static CPUIDSDK pSDK;

    /// <summary>
    /// Reset on suspend and set on resume; the SDK reader waits on it.
    /// </summary>
    public static ManualResetEvent pauseEvent = new(true);

    public static bool _shouldStop;
    public static bool NeedStop;

    /// <summary>
    /// Creates a fresh SDK instance and starts its reader, which refreshes the readings about once
    /// a second until _shouldStop is set.
    /// </summary>
    public static void CreateSdk()
    {
        var sdk = new CPUIDSDK();
        pSDK = sdk;
        var reader = new Thread(() =>
        {
            while (!_shouldStop)
            {
                pauseEvent.WaitOne();
                sdk.RefreshInformation();
                Thread.Sleep(1000);
            }
        });
        reader.IsBackground = true;
        reader.Start();
    }
}
