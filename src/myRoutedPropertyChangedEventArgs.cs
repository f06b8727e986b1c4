/*
 * Generic routed event arguments declaring no members of their own, plus a matching handler
 * delegate.
 */
using System.Windows;

namespace GarroRa
{
    public delegate void myRoutedPropertyChangedEventHandler<T>(object sender, myRoutedPropertyChangedEventArgs<T> e);

    public class myRoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
    }
}
