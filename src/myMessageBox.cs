/*
 * Wraps MessageBox.Show so every prompt shows the question icon, passing text, caption and buttons
 * through unchanged and returning the user's choice.
 */
using System.Windows;

namespace GarroRa
{
    /// <summary>
    /// 询问框，用法同 MessageBox.Show（属于当前活动窗口）
    /// </summary>
    public class myMessageBox
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton buttons)
        {
            return MessageBox.Show(text, caption, buttons, MessageBoxImage.Question);
        }
    }
}
