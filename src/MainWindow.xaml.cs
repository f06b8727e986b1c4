/*
 * SKELETON (lead): compile surface only; the start issue fills it.
 */
using System;
using System.Windows;

namespace GarroRa
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        public void UpdateView(int what) { throw new NotImplementedException("skeleton"); }

        public void ChangeRulerScale() { throw new NotImplementedException("skeleton"); }

        public void SwitchProfilePic(int index) { throw new NotImplementedException("skeleton"); }

        public void UpdateLeftSide(int index) { throw new NotImplementedException("skeleton"); }
    }
}
