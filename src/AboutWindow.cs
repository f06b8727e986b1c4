/*
 * Borderless, draggable About dialog whose look comes from a default style keyed by its own type,
 * with named template parts wired up in OnApplyTemplate. Callers normally use the static Show
 * helper, which fills in the title, product name, version and icon, centres the window on its
 * owner when one is given, and blocks in ShowDialog. The Close and OK parts end the dialog with
 * false and true results, and the web link part opens its address in the default handler. Show
 * does not set the contact and web texts, so they keep their registered defaults unless changed
 * through the properties.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Documents;

namespace GarroRa
{
    [TemplatePart(Name = "PART_TitleIcon", Type = typeof(Image))]
    [TemplatePart(Name = "PART_Title", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_Close", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Introduction", Type = typeof(Image))]
    [TemplatePart(Name = "PART_Icon", Type = typeof(Image))]
    [TemplatePart(Name = "PART_ProductName", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_ProductVersion", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_ContactTel", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_CompanyWeb", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_OK", Type = typeof(Button))]
    sealed class AboutWindow : Window
    {
        #region Fields
        /// <summary>
        /// These part names are looked up in OnApplyTemplate and must match the names in the
        /// template, or the matching behaviour is not attached.
        /// </summary>
        private string _btnCloseName = "PART_Close";
        private string _hyperlinkName = "PART_CompanyWeb";
        private string _btnOKName = "PART_OK";

        /// <summary>
        /// The title text defaults to opaque white (alpha, red, green and blue all 255), and the
        /// version text below defaults to opaque black.
        /// </summary>
        private static readonly Brush DefaultTitleForeground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        private static readonly Brush DefaultVersionInfoForeground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        /// <summary>
        /// The default images are loaded once from pack URIs in this assembly's Images folder and
        /// shared by every instance as property defaults.
        /// </summary>
        private static readonly BitmapImage DefaultIntroduction = new BitmapImage(new Uri("pack://application:,,,/GarroRa;component/Images/Description.png"));
        private static readonly BitmapImage DefaultProductIcon = new BitmapImage(new Uri("pack://application:,,,/GarroRa;component/Images/ProductLogo.png"));

        /// <summary>
        /// These are filled in OnApplyTemplate and stay null when the template lacks the part.
        /// </summary>
        private Button _btnClose;
        private Button _btnOK;
        private Hyperlink _HyperlinkWeb;

        #endregion

        #region Property

        /// <summary>
        /// Dependency properties let the template bind to these values; each default applies until
        /// a caller or Show sets a value.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(AboutWindow), new PropertyMetadata("Title"));

        public static readonly DependencyProperty IntroductionProperty = DependencyProperty.Register("Introduction", typeof(BitmapImage), typeof(AboutWindow), new UIPropertyMetadata(DefaultIntroduction));

        public static readonly DependencyProperty ProductIconProperty = DependencyProperty.Register("ProductIcon", typeof(BitmapImage), typeof(AboutWindow), new UIPropertyMetadata(DefaultProductIcon));

        public static readonly DependencyProperty ProductNameProperty = DependencyProperty.Register("ProductName", typeof(string), typeof(AboutWindow), new UIPropertyMetadata("ProductName"));

        public static readonly DependencyProperty ProductVersionProperty = DependencyProperty.Register("ProductVersion", typeof(string), typeof(AboutWindow), new UIPropertyMetadata("1.0.01102"));

        public static readonly DependencyProperty ContactTelProperty = DependencyProperty.Register("ContactTel", typeof(string), typeof(AboutWindow), new UIPropertyMetadata("Tel:00-000 55501000"));

        public static readonly DependencyProperty CompanyWebProperty = DependencyProperty.Register("CompanyWeb", typeof(string), typeof(AboutWindow), new UIPropertyMetadata("http://www.vendor.example"));

        public static readonly DependencyProperty TitleForegroundProperty = DependencyProperty.Register("TitleForeground", typeof(Brush), typeof(AboutWindow), new UIPropertyMetadata(DefaultTitleForeground));

        public static readonly DependencyProperty VersionInfoForegroundProperty = DependencyProperty.Register("VersionInfoForeground", typeof(Brush), typeof(AboutWindow), new UIPropertyMetadata(DefaultVersionInfoForeground));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public BitmapImage Introduction
        {
            get { return (BitmapImage)GetValue(IntroductionProperty); }
            set { SetValue(IntroductionProperty, value); }
        }

        public BitmapImage ProductIcon
        {
            get { return (BitmapImage)GetValue(ProductIconProperty); }
            set { SetValue(ProductIconProperty, value); }
        }

        public string ProductName
        {
            get { return (string)GetValue(ProductNameProperty); }
            set { SetValue(ProductNameProperty, value); }
        }

        public string ProductVersion
        {
            get { return (string)GetValue(ProductVersionProperty); }
            set { SetValue(ProductVersionProperty, value); }
        }

        public string ContactTel
        {
            get { return (string)GetValue(ContactTelProperty); }
            set { SetValue(ContactTelProperty, value); }
        }

        public string CompanyWeb
        {
            get { return (string)GetValue(CompanyWebProperty); }
            set { SetValue(CompanyWebProperty, value); }
        }

        public Brush TitleForeground
        {
            get { return (Brush)GetValue(TitleForegroundProperty); }
            set { SetValue(TitleForegroundProperty, value); }
        }

        public Brush VersionInfoForeground
        {
            get { return (Brush)GetValue(VersionInfoForegroundProperty); }
            set { SetValue(VersionInfoForegroundProperty, value); }
        }

        #endregion

        #region Constructor
        static AboutWindow()
        {
            // Points the default style key at this type, so WPF looks up the theme style for
            // AboutWindow rather than for Window, and with it the template holding the PART_
            // elements.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AboutWindow), new FrameworkPropertyMetadata(typeof(AboutWindow)));
        }

        public AboutWindow()
        {
            try
            {
                // CenterScreen is the fallback position; Show replaces it with CenterOwner when an
                // owner is passed.
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                // WPF accepts AllowsTransparency only together with WindowStyle.None, and both
                // must be set before the window is shown, so they are set here in the constructor.
                this.AllowsTransparency = true;
                this.WindowStyle = System.Windows.WindowStyle.None;
                this.ShowInTaskbar = false;
                this.Topmost = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Builds, fills and shows a modal dialog and returns only after it closes; the dialog's
        /// result is not passed back to the caller.
        /// </summary>
        public static void Show(Window owner, string _title, string _productName, string _version, BitmapImage _productIcon = null)
        {
            AboutWindow about = new AboutWindow();
            about.Owner = owner;
            about.Title = _title;
            about.ProductName = _productName;
            about.ProductVersion = _version;
            // A null icon argument falls back to the shared default image, so ProductIcon is never
            // left null here.
            if (null != _productIcon)
            {
                about.ProductIcon = _productIcon;
            }
            else
            {
                about.ProductIcon = DefaultProductIcon;
            }

            // With no owner, the window keeps the CenterScreen position set in the constructor.
            if (null != owner)
            {
                about.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            }
            about.ShowDialog();
        }

        #endregion

        #region Override

        /// <summary>
        /// With no system title bar, pressing the left button anywhere on the window drags it;
        /// DragMove blocks until the button is released, so the base handler runs after the drag
        /// ends.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            this.DragMove();
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        public override void OnApplyTemplate()
        {
            // The base call comes first so the template is applied before parts are looked up by
            // name.
            base.OnApplyTemplate();
            DependencyObject d = this.GetTemplateChild(_btnCloseName);
            // The Close part is optional and is used only when it is a Button; setting
            // DialogResult on a window shown by ShowDialog closes it with that result.
            if (null != d && d is Button)
            {
                _btnClose = d as Button;
                _btnClose.Click += (s, e) =>
                {
                    this.DialogResult = false;
                };
            }

            // The OK part is cast directly, so an element of another type under this name throws
            // here instead of being skipped; a missing one is skipped.
            _btnOK = (Button)this.GetTemplateChild(_btnOKName);
            if (null != _btnOK)
            {
                _btnOK.Click += (s, e) =>
                {
                    this.DialogResult = true;
                };
            }

            // The link part is used only when it is a Hyperlink; when it is present, its navigation
            // requests open the link's absolute URI through the shell's default handler.
            _HyperlinkWeb = this.GetTemplateChild(_hyperlinkName) as Hyperlink;
            if (null != _HyperlinkWeb)
            {
                _HyperlinkWeb.RequestNavigate += (s, e) =>
                {
                    try
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
                        // Handled is set only after the process starts, so a failed start leaves
                        // the event unhandled.
                        e.Handled = true;
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        string strError = ex.Message;
                    }
                    catch (System.Net.WebException ex)
                    {
                        string strError = ex.Message;
                    }
                    catch (Exception ex)
                    {
                        string strError = ex.Message;
                    }
                };
            }
        }

        #endregion
    }
}
