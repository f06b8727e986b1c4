using System.Windows;

namespace GarroRa
{
    //拦截事件委托函数定义
    public delegate void InterceptionRoutedEventHandler(object sender, CInterceptionRoutedEventArgs e);
}
