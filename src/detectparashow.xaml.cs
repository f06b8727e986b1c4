/*
 * A dialog that lists the first four channels' test parameters and draws a cross-section picture
 * of the hole. On load, the list is filled and an image is placed on the canvas. An
 * ObjectDataProvider then ties a text box to the argument of DrawProfileImage, so each edit of the
 * angle reruns the drawing. Closing the window empties the list.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace GarroRa
{
    /// <summary>
    /// DetectParaShow.xaml 的交互逻辑
    /// </summary>
    public partial class DetectParaShow : Window
    {
        private const double PI = 3.14159;
        /// <summary>
        /// Filled on load and bound as the list view's data context; cleared and dropped on close.
        /// </summary>
        public ObservableCollection<object> Observableobj;
        private System.Windows.Controls.Image img_test = new System.Windows.Controls.Image();

        public DetectParaShow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitliazeListViewContext();

            this.img_test.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            this.img_test.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            this.img_test.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            this.img_test.Stretch = System.Windows.Media.Stretch.Fill;
            // The image takes the canvas's declared size and stretches its picture to fill it.
            this.img_test.Width = canvasPF.Width;
            this.img_test.Height = canvasPF.Height;
            this.canvasPF.Children.Add(this.img_test);

            // The stored deviation angle seeds the provider's only method argument.
            string angle = App.myAppFile.Experimentpara.DeviateAngle.ToString();

            ObjectDataProvider odpPF = new ObjectDataProvider();
            odpPF.ObjectInstance = this;
            odpPF.MethodName = "DrawProfileImage";
            odpPF.MethodParameters.Add(angle);
            // BindsDirectlyToSource makes the path address the provider's MethodParameters instead
            // of the method's result. Text typed into the box therefore replaces the argument, and
            // the provider calls the method again.
            Binding bindingPF = new Binding("MethodParameters[0]");
            bindingPF.Source = odpPF;
            bindingPF.BindsDirectlyToSource = true;
            bindingPF.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
            txtArg.SetBinding(System.Windows.Controls.TextBox.TextProperty, bindingPF);
        }

        private void InitliazeListViewContext()
        {
            // With fewer than four channels the list stays unset rather than indexing past the
            // end.
            if (App.myAppFile.Chnnparas == null || App.myAppFile.Chnnparas.ChnnParaLst == null || App.myAppFile.Chnnparas.ChnnParaLst.Count < 4)
                return;

            Observableobj = new ObservableCollection<object>();

            List<ChannelPara> chnnLst = App.myAppFile.Chnnparas.ChnnParaLst;

            for (int i = 0; i < 4; i++)
            {
                // Anonymous objects with short property names supply the values the list view's
                // columns bind to.
                Observableobj.Add(new
                {
                    nchn = chnnLst[i].ChnnNum,
                    deep = chnnLst[i].HoleDeep,
                    ct = chnnLst[i].CenterDistance,
                    ampl = chnnLst[i].GainAmplitude,
                    tz = chnnLst[i].TimeZero,
                    dt = chnnLst[i].DelayTime,
                    high = chnnLst[i].HighFilter,
                    low = chnnLst[i].LowFilter,
                });
            }

            lstView.DataContext = Observableobj;
            lstView.Items.Refresh();
        }

        public void DrawProfileImage(string _angle)
        {
            if (string.IsNullOrEmpty(_angle))
                return;
            // Text that is not a whole number, such as a half-typed entry, makes ToInt32 throw.
            int nAngle = System.Convert.ToInt32(_angle);
            // Shape type 0 is chosen when the hole shape string equals the round-shape label; any
            // other shape gives 1.
            int nPT = (App.myAppFile.Analysizeres.HoleShape.CompareTo("圆形") == 0) ? 0 : 1;
            int nPF = App.DisplaySetting.ShowProfileNumI;
            int nTestType = App.myAppFile.Analysizeres.nTestShape;


            // Builds a 120 by 120 picture from the angle, the shape type, the display setting's
            // profile number and the test shape, with the remaining arguments passed as they
            // stand.
            DrawPilePic drawPic = new DrawPilePic(nAngle, 120, 120, 9, nPT, nPF, nTestType);
            this.img_test.Source = null;
            this.img_test.Source = drawPic.DrawPic(1, System.Windows.Media.Colors.WhiteSmoke, null, false);
            drawPic = null;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (this.Observableobj != null)
            {
                this.Observableobj.Clear();
                this.Observableobj = null;
            }
        }
    }
}
