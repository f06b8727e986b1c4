/*
 * SKELETON (lead): compile surface only; the reports issue fills these.
 */
using System;
using System.Windows;

namespace GarroRa
{
    public class HeaderCustom : Window
    {
        public event ChangeTextHandler ChangeTextEvent;
    }

    public class HeaderCostomNameSetting : Window
    {
        public int IResult { get; set; }

        public string ModeName { get; set; }
    }

    public class myMessageBox
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton buttons) { throw new NotImplementedException("skeleton"); }
    }
}
