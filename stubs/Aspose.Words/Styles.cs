/*
 * A stand-in for Aspose.Words (paid licence, not used here): styles and a section's page setup.
 * Both keep the WordprocessingML they were read with and lay the values set through them over it
 * when the document is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public class Style
    {
        /// <summary>The style element as read (or null for a style made here).</summary>
        internal W.Style Base;
        internal string StyleId;
        internal string Type;
        internal bool IsDefault;
        private string _name;
        internal Font _font;
        internal ParagraphFormat _paragraphFormat;

        internal Style(W.Style baseStyle, string styleId, string type, string name, bool isDefault)
        {
            Base = baseStyle;
            StyleId = styleId;
            Type = type;
            _name = name;
            IsDefault = isDefault;
            W.StyleRunProperties rPr = null == baseStyle ? null : baseStyle.StyleRunProperties;
            W.StyleParagraphProperties pPr = null == baseStyle ? null : baseStyle.StyleParagraphProperties;
            _font = new Font(null == rPr ? null : new W.RunProperties(rPr.ChildElements.Select(e => e.CloneNode(true))));
            _paragraphFormat = new ParagraphFormat(null == pPr ? null : new W.ParagraphProperties(pPr.ChildElements.Select(e => e.CloneNode(true))));
        }

        public string Name { get { return _name; } set { _name = value; } }

        public Font Font { get { return _font; } }

        public ParagraphFormat ParagraphFormat { get { return _paragraphFormat; } }
    }

    public class StyleCollection : IEnumerable<Style>
    {
        private readonly Document _doc;
        internal readonly List<Style> _items = new List<Style>();

        internal StyleCollection(Document doc)
        {
            _doc = doc;
        }

        public int Count { get { return _items.Count; } }

        /// <summary>The document's default paragraph style (Normal) or default table style (TableNormal).</summary>
        public Style this[StyleIdentifier id]
        {
            get
            {
                // Only StyleIdentifier.Normal picks the default paragraph style. Every other
                // identifier, such as a heading, gives the default table style, or adds a new
                // Normal Table style. Aspose.Words instead returns the built-in style that the
                // identifier names.
                string type = StyleIdentifier.Normal == id ? "paragraph" : "table";
                Style s = _items.FirstOrDefault(x => x.Type == type && x.IsDefault)
                    ?? _items.FirstOrDefault(x => x.StyleId == id.ToString());
                if (null == s)
                {
                    s = new Style(null, id.ToString(), type, StyleIdentifier.Normal == id ? "Normal" : "Normal Table", true);
                    _items.Add(s);
                }
                return s;
            }
        }

        /// <summary>Adds a copy of a style, not a default one, under a new name and style id.</summary>
        public Style AddCopy(Style s)
        {
            string name = s.Name + "_0";
            for (int i = 1; _items.Any(x => x.Name == name); i++)
                name = s.Name + "_" + i;
            Style copy = new Style(null == s.Base ? null : (W.Style)s.Base.CloneNode(true), UniqueId(name), s.Type, name, false);
            copy._font = s.Font.Clone();
            copy._paragraphFormat = s.ParagraphFormat.Clone();
            _items.Add(copy);
            return copy;
        }

        internal Style FindByName(string name)
        {
            return _items.FirstOrDefault(x => x.Name == name);
        }

        internal string UniqueId(string name)
        {
            string id = new string(name.Where(char.IsLetterOrDigit).ToArray());
            if (0 == id.Length) id = "Style";
            string unique = id;
            for (int i = 1; _items.Any(x => x.StyleId == unique); i++)
                unique = id + i;
            return unique;
        }

        public IEnumerator<Style> GetEnumerator()
        {
            return _items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class PageSetup
    {
        /// <summary>Section properties as read (or null), under the values set here.</summary>
        internal W.SectionProperties Base;
        private PaperSize? _paperSize;
        private double? _top, _left, _bottom, _right, _header, _footer;
        private SectionLayoutMode? _layoutMode;
        private int? _linesPerPage;

        internal PageSetup(W.SectionProperties baseProps)
        {
            Base = baseProps;
        }

        internal PageSetup Clone()
        {
            PageSetup p = (PageSetup)MemberwiseClone();
            p.Base = null == Base ? null : (W.SectionProperties)Base.CloneNode(true);
            return p;
        }

        private double Margin(Func<W.PageMargin, double?> pick, double dflt)
        {
            W.PageMargin m = null == Base ? null : Base.GetFirstChild<W.PageMargin>();
            double? v = null == m ? null : pick(m);
            return v.HasValue ? v.Value / 20 : dflt;
        }

        public PaperSize PaperSize
        {
            get
            {
                if (_paperSize.HasValue) return _paperSize.Value;
                // Only A4 and Letter are recognised from the page size, within 2 points either
                // way. Any other size reads as Custom, whereas Aspose.Words also recognises its
                // other paper sizes.
                double w = PageWidth, h = PageHeight;
                if (Math.Abs(w - 595.3) < 2 && Math.Abs(h - 841.9) < 2) return PaperSize.A4;
                if (Math.Abs(w - 612) < 2 && Math.Abs(h - 792) < 2) return PaperSize.Letter;
                return PaperSize.Custom;
            }
            set { _paperSize = value; }
        }

        internal double PageWidth
        {
            get
            {
                if (PaperSize.A4 == _paperSize) return 595.3;
                if (PaperSize.Letter == _paperSize) return 612;
                W.PageSize sz = null == Base ? null : Base.GetFirstChild<W.PageSize>();
                return (null != sz && null != sz.Width) ? sz.Width.Value / 20.0 : 612;
            }
        }

        internal double PageHeight
        {
            get
            {
                if (PaperSize.A4 == _paperSize) return 841.9;
                if (PaperSize.Letter == _paperSize) return 792;
                W.PageSize sz = null == Base ? null : Base.GetFirstChild<W.PageSize>();
                return (null != sz && null != sz.Height) ? sz.Height.Value / 20.0 : 792;
            }
        }

        public double TopMargin { get { return _top ?? Margin(m => m.Top?.Value, 72); } set { _top = value; } }

        public double BottomMargin { get { return _bottom ?? Margin(m => m.Bottom?.Value, 72); } set { _bottom = value; } }

        public double LeftMargin { get { return _left ?? Margin(m => m.Left?.Value, 90); } set { _left = value; } }

        public double RightMargin { get { return _right ?? Margin(m => m.Right?.Value, 90); } set { _right = value; } }

        public double HeaderDistance { get { return _header ?? Margin(m => m.Header?.Value, 36); } set { _header = value; } }

        public double FooterDistance { get { return _footer ?? Margin(m => m.Footer?.Value, 36); } set { _footer = value; } }

        public SectionLayoutMode LayoutMode
        {
            get
            {
                if (_layoutMode.HasValue) return _layoutMode.Value;
                W.DocGrid g = null == Base ? null : Base.GetFirstChild<W.DocGrid>();
                return (null != g && null != g.Type && "lines" == g.Type.InnerText) ? SectionLayoutMode.LineGrid : SectionLayoutMode.Default;
            }
            set { _layoutMode = value; }
        }

        public int LinesPerPage
        {
            get
            {
                if (_linesPerPage.HasValue) return _linesPerPage.Value;
                W.DocGrid g = null == Base ? null : Base.GetFirstChild<W.DocGrid>();
                double usable = PageHeight - TopMargin - BottomMargin;
                if (null == g || null == g.LinePitch || 0 >= g.LinePitch.Value) return (int)(usable / 15.6);
                return (int)Math.Round(usable * 20 / g.LinePitch.Value);
            }
            set { _linesPerPage = value; }
        }

        /// <summary>The section properties to write: those read, with the values set here laid over them.</summary>
        internal W.SectionProperties ToXml()
        {
            W.SectionProperties sect = null == Base ? new W.SectionProperties() : (W.SectionProperties)Base.CloneNode(true);
            W.PageSize sz = sect.GetFirstChild<W.PageSize>();
            if (null == sz)
            {
                sz = new W.PageSize();
                OpenXmlElement before = (OpenXmlElement)sect.GetFirstChild<W.PageMargin>() ?? (OpenXmlElement)sect.GetFirstChild<W.Columns>() ?? sect.GetFirstChild<W.DocGrid>();
                if (null != before) sect.InsertBefore(sz, before); else sect.AppendChild(sz);
            }
            sz.Width = (UInt32Value)(uint)Math.Round(PageWidth * 20);
            sz.Height = (UInt32Value)(uint)Math.Round(PageHeight * 20);
            W.PageMargin m = sect.GetFirstChild<W.PageMargin>();
            if (null == m)
            {
                m = new W.PageMargin { Gutter = 0U };
                sect.InsertAfter(m, sz);
            }
            m.Top = (int)Math.Round(TopMargin * 20);
            m.Bottom = (int)Math.Round(BottomMargin * 20);
            m.Left = (uint)Math.Round(LeftMargin * 20);
            m.Right = (uint)Math.Round(RightMargin * 20);
            m.Header = (uint)Math.Round(HeaderDistance * 20);
            m.Footer = (uint)Math.Round(FooterDistance * 20);
            if (_layoutMode.HasValue || _linesPerPage.HasValue)
            {
                W.DocGrid g = sect.GetFirstChild<W.DocGrid>();
                if (null == g) sect.AppendChild(g = new W.DocGrid());
                if (SectionLayoutMode.LineGrid == LayoutMode && 0 < LinesPerPage)
                {
                    g.Type = W.DocGridValues.Lines;
                    g.LinePitch = (int)Math.Round((PageHeight - TopMargin - BottomMargin) * 20 / LinesPerPage);
                }
                else
                {
                    g.Type = W.DocGridValues.Default;
                }
            }
            return sect;
        }
    }
}
