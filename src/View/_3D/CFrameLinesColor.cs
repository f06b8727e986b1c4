/*
 * Holds the five WPF colours for frame lines: lower, greater, selected, cut start and cut end.
 * When a property setter changes one of them, bound views are notified through
 * INotifyPropertyChanged. The copy constructor and Copy write the backing fields directly, so they
 * raise no PropertyChanged events. ShouldChangeFrameLinesColor compares only the lower and greater
 * colours with another instance.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace GarroRa.View._3D
{
    public class CFrameLinesColor : INotifyPropertyChanged
    {
        private Color _clrLower = Colors.DarkGray,
            _clrGreater = Colors.Black,
            _clrSelected = Colors.Red,
            _clrCutStart = Colors.BlueViolet,
            _clrCutEnd = Colors.GreenYellow;

        public Color LowerColor
        {
            get { return _clrLower; }
            set
            {
                // Assigning the current value is ignored, so no notification fires and bound views
                // are not refreshed for nothing.
                if (value != _clrLower)
                {
                    _clrLower = value;
                    this.OnPropertyChanged("LowerColor");
                }
            }
        }

        public Color GreaterColor
        {
            get { return _clrGreater; }
            set
            {
                if (value != _clrGreater)
                {
                    _clrGreater = value;
                    this.OnPropertyChanged("GreaterColor");
                }
            }
        }

        public Color SelectedColor
        {
            get { return _clrSelected; }
            set
            {
                if (value != _clrSelected)
                {
                    _clrSelected = value;
                    this.OnPropertyChanged("SelectedColor");
                }
            }
        }

        public Color CutStartColor
        {
            get { return _clrCutStart; }
            set
            {
                if (value != _clrCutStart)
                {
                    _clrCutStart = value;
                    this.OnPropertyChanged("CutStartColor");
                }
            }
        }

        public Color CutEndColor
        {
            get { return _clrCutEnd; }
            set
            {
                if (value != _clrCutEnd)
                {
                    _clrCutEnd = value;
                    this.OnPropertyChanged("CutEndColor");
                }
            }
        }

        public CFrameLinesColor()
        {
        }
        public CFrameLinesColor(CFrameLinesColor others)
        {
            this._clrLower = others.LowerColor;
            this._clrGreater = others.GreaterColor;
            this._clrSelected = others.SelectedColor;
            this._clrCutStart = others.CutStartColor;
            this._clrCutEnd = others.CutEndColor;
        }

        /// <summary>
        /// Overwrites all five colours in place. No PropertyChanged events are raised, so bindings
        /// to this instance keep showing the old colours until they read the properties again.
        /// </summary>
        public void Copy(CFrameLinesColor others)
        {
            this._clrLower = others.LowerColor;
            this._clrGreater = others.GreaterColor;
            this._clrSelected = others.SelectedColor;
            this._clrCutStart = others.CutStartColor;
            this._clrCutEnd = others.CutEndColor;
        }

        public bool ShouldChangeFrameLinesColor(CFrameLinesColor news)
        {
            // Selected and cut colours are not compared: if only SelectedColor differs, for
            // example red against orange, the result is false.
            if (_clrLower != news.LowerColor || _clrGreater != news.GreaterColor)
                return true;
            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // The handler is read into a local first, so a subscriber removed between the null
            // check and the call cannot lead to a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
