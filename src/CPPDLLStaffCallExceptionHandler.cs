using System.Windows.Controls;
using System.Windows;

namespace GarroRa
{
    /// <summary>
    /// 错误管理
    /// </summary>
    public delegate void ImproveErrorHandler();
}
