/*
 * Base class for user controls that takes its style from the application-wide resource
 * "UserControlStaticStyle" when constructed, and looks up a shared template resource once loaded.
 */
using System.Windows.Controls;
using System.Windows;

namespace GarroRa
{
    public class UserControlBase : UserControl
    {
        public UserControlBase()
            : base()
        {
            this.InitializeStyle();
            this.Loaded += (a, b) =>
            {
                this.InitializeEvent();
            };
        }

        private void InitializeStyle()
        {
            // This runs in the constructor, so Application.Current must already exist; a missing
            // key yields a null Style.
            this.Style = Application.Current.Resources["UserControlStaticStyle"] as System.Windows.Style;
        }

        private void InitializeEvent()
        {
            ControlTemplate CTemplate = Application.Current.Resources["UserControlBaseTemplate"] as ControlTemplate;
        }
    }
}
