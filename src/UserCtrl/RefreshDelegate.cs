/*
 * Declares a callback type that takes one ComputerParameter snapshot and returns nothing.
 */
using System.Windows.Controls;
using Cursor = System.Windows.Input.Cursor;
using MiniScreenProject.Model;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace MiniScreenProject.UserCtrl
{
    public delegate void RefreshDelegate(ComputerParameter computer);
}
