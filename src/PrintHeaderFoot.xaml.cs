/*
 * Edits either the header or the footer of the printed page in App.PrintPageInfo, chosen by
 * IsHead. When its stack panel loads, it sets localized labels and binds the check box, height,
 * position, font and content controls to the Head or Foot properties. The spin buttons change that
 * same height value directly. IsHead is read only in the Loaded handler and the spin handler, so
 * it has to be set before the panel loads.
 */
namespace GarroRa
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Shapes;

    /// <summary>
    /// PrintHeaderFoot.xaml 的交互逻辑
    /// </summary>
    public partial class PrintHeaderFoot : UserControl
    {
        #region Fields
        /// <summary>
        /// True selects the header settings and false the footer; the default is true.
        /// </summary>
        public bool IsHead
        {
            get { return (bool)GetValue(IsHeadProperty); }
            set { SetValue(IsHeadProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsHead.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsHeadProperty =
         DependencyProperty.Register("IsHead", typeof(bool), typeof(PrintHeaderFoot), new UIPropertyMetadata(true));
        #endregion

        #region Constructors

        public PrintHeaderFoot()
        {
            InitializeComponent();
            // Position index 0 is left, 1 is center and 2 is right, bound to HeadPosIndex or
            // FootPosIndex.
            cmbBoxPos.ItemsSource = new string[] { "Left", "Center", "Right" };
            cmbBoxFontName.ItemsSource = App.PrintPageInfo.FontFamilyNames;
        }

        #endregion

        #region Methods

        private void btnsH_Spin(object sender, Xceed.Wpf.Toolkit.SpinEventArgs e)
        {
            // Decrease lowers the height by 1 only while it is at least 1, so spinning stops at 0:
            // 1 goes to 0, and 0 stays 0. Increase has no upper limit.
            if (e.Direction == Xceed.Wpf.Toolkit.SpinDirection.Decrease)
            {
                //减少高度
                if (this.IsHead == true)
                {
                    if (App.PrintPageInfo.HeadHeight >= 1)
                    {
                        App.PrintPageInfo.HeadHeight -= 1;
                    }
                }
                else
                {
                    if (App.PrintPageInfo.FootHeight >= 1)
                    {
                        App.PrintPageInfo.FootHeight -= 1;
                    }
                }
            }
            else
            {
                //增加高度
                if (this.IsHead == true)
                {
                    App.PrintPageInfo.HeadHeight += 1;
                }
                else
                {
                    App.PrintPageInfo.FootHeight += 1;
                }

            }
        }

        private void StackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // All five bindings share the same source and differ only in path between header and
            // footer, so the same controls serve both.
            Binding b1 = new Binding();
            b1.Source = App.PrintPageInfo;

            Binding b2 = new Binding();
            b2.Source = App.PrintPageInfo;

            Binding b3 = new Binding();
            b3.Source = App.PrintPageInfo;

            Binding b4 = new Binding();
            b4.Source = App.PrintPageInfo;

            Binding b5 = new Binding();
            b5.Source = App.PrintPageInfo;

            // Labels come from the resource dictionary through CLanguageHelper, so the header and
            // footer texts follow the application language.
            if (this.IsHead)
            {
                group.Header = CLanguageHelper.FromResourceDictionary("PrintPageSetting.HeaderFooter.Header");
                check1.Content = CLanguageHelper.FromResourceDictionary("PrintPageSetting.HeaderFooter.PrintHeader");
                labelContent.Content = CLanguageHelper.FromResourceDictionary("PrintPageSetting.HeaderFooter.HeaderContent");

                //binding
                b1.Path = new PropertyPath("IsCheckHead");
                b2.Path = new PropertyPath("HeadHeight");
                b3.Path = new PropertyPath("HeadPosIndex");
                b4.Path = new PropertyPath("HeadFontIndex");
                b5.Path = new PropertyPath("HeadContent");
            }
            else
            {
                group.Header = CLanguageHelper.FromResourceDictionary("PrintPageSetting.HeaderFooter.Footer");
                check1.Content = CLanguageHelper.FromResourceDictionary("PrintPageSetting.HeaderFooter.PrintFooter");
                labelContent.Content = CLanguageHelper.FromResourceDictionary("PrintPageSetting.HeaderFooter.FooterContent");

                //binding
                b1.Path = new PropertyPath("IsCheckFoot");
                b2.Path = new PropertyPath("FootHeight");
                b3.Path = new PropertyPath("FootPosIndex");
                b4.Path = new PropertyPath("FootFontIndex");
                b5.Path = new PropertyPath("FootContent");
            }
            check1.SetBinding(CheckBox.IsCheckedProperty, b1);
            txtHeight.SetBinding(TextBox.TextProperty, b2);
            cmbBoxPos.SetBinding(ComboBox.SelectedIndexProperty, b3);
            cmbBoxFontName.SetBinding(ComboBox.SelectedIndexProperty, b4);
            txtContent.SetBinding(TextBox.TextProperty, b5);
        }
        #endregion

    }
}
