/*
 * Loading indicator control; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiniScreenProject.UserCtrl
{
    /// <summary>
    /// Loading.xaml 的交互逻辑
    /// </summary>
    public partial class Loading : UserControl
    {
        public Loading()
        {
            InitializeComponent();
        }
    }
}
