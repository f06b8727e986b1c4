/*
 * A stand-in for Aspose.Words (paid licence, not used here): paragraphs, runs and the other inline
 * nodes (fields, images, pieces of a read file kept as they were), with their font and paragraph
 * formats. A format keeps the WordprocessingML properties it was read with and lays the values set
 * through it over them when the document is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public class Paragraph : CompositeNode
    {
        internal ParagraphFormat _format = new ParagraphFormat(null);

        public Paragraph(DocumentBase d) : base(d) { }

        public override NodeType NodeType { get { return NodeType.Paragraph; } }

        internal override Node CloneSelf()
        {
            Paragraph p = new Paragraph(_doc);
            p._format = _format.Clone();
            return p;
        }

        public ParagraphFormat ParagraphFormat { get { return _format; } }

        /// <summary>True for the last paragraph of a section's body.</summary>
        public bool IsEndOfSection
        {
            get { return _parent is Body && _parent.LastChild == this && _parent.ParentNode is Section; }
        }

        public bool IsInCell { get { return _parent is Tables.Cell; } }

        /// <summary>The text of the inline nodes, then '\a' for the last paragraph of a cell or '\r'.</summary>
        public override string GetText()
        {
            bool lastInCell = IsInCell && _parent.LastChild == this;
            return base.GetText() + (lastInCell ? "\a" : "\r");
        }
    }

    public class Run : Node
    {
        internal string _text;
        internal Font _font = new Font(null);

        public Run(DocumentBase d, string text) : base(d)
        {
            _text = text ?? "";
        }

        public override NodeType NodeType { get { return NodeType.Run; } }

        internal override Node CloneSelf()
        {
            Run r = new Run(_doc, _text);
            r._font = _font.Clone();
            return r;
        }

        internal Font Font { get { return _font; } }

        public override string GetText()
        {
            return _text;
        }
    }

    /// <summary>A PAGE or NUMPAGES field (or any simple field), with the result it shows.</summary>
    internal class FieldNode : Node
    {
        internal string Code;
        internal string Result;
        internal Font _font = new Font(null);

        internal FieldNode(DocumentBase d, string code, string result) : base(d)
        {
            Code = code;
            Result = result;
        }

        private string Name { get { return Code.Trim().Split(' ')[0].ToUpperInvariant(); } }

        internal bool IsPage { get { return "PAGE" == Name; } }

        internal bool IsNumPages { get { return "NUMPAGES" == Name; } }

        public override NodeType NodeType { get { return NodeType.FieldStart; } }

        internal override Node CloneSelf()
        {
            FieldNode f = new FieldNode(_doc, Code, Result);
            f._font = _font.Clone();
            return f;
        }

        /// <summary>
        /// Aspose.Words gives a field's text as the field start character, the code, the separator,
        /// the result and the end character. This stub gives only the result, so the GetText of a
        /// paragraph that holds a field shows only what the field displays.
        /// </summary>
        public override string GetText()
        {
            return Result;
        }
    }

    /// <summary>An inline picture: the image bytes and the size it is shown at, in points.</summary>
    internal class Shape : Node
    {
        internal byte[] ImageBytes;
        internal string ContentType;
        internal double Width;
        internal double Height;

        internal Shape(DocumentBase d) : base(d) { }

        public override NodeType NodeType { get { return NodeType.Shape; } }

        internal override Node CloneSelf()
        {
            Shape s = new Shape(_doc);
            s.ImageBytes = ImageBytes;
            s.ContentType = ContentType;
            s.Width = Width;
            s.Height = Height;
            return s;
        }
    }

    /// <summary>
    /// A piece of a read file this stand-in doesn't model (a hyperlink, a drawing, a content
    /// control...), written back as it was read.
    /// </summary>
    internal class RawNode : Node
    {
        internal readonly OpenXmlElement Element;
        internal readonly string Text;

        internal RawNode(DocumentBase d, OpenXmlElement element) : base(d)
        {
            Element = element;
            Text = element.InnerText;
        }

        public override NodeType NodeType { get { return NodeType.Raw; } }

        internal override Node CloneSelf()
        {
            return new RawNode(_doc, Element.CloneNode(true));
        }

        public override string GetText()
        {
            return Text;
        }
    }

    public class ParagraphCollection
    {
        private readonly CompositeNode _owner;

        internal ParagraphCollection(CompositeNode owner)
        {
            _owner = owner;
        }

        private List<Paragraph> Items()
        {
            return _owner._children.OfType<Paragraph>().ToList();
        }

        public int Count { get { return Items().Count; } }

        public void Add(Node n)
        {
            _owner.AppendChild(n);
        }

        /// <summary>
        /// In Aspose.Words a negative index counts back from the last paragraph; this stub gives
        /// null for it.
        /// </summary>
        public Paragraph this[int i]
        {
            get
            {
                List<Paragraph> items = Items();
                return (0 <= i && i < items.Count) ? items[i] : null;
            }
        }
    }

    public class Font
    {
        /// <summary>Run properties as read (or null), under the values set here.</summary>
        internal W.RunProperties Base;
        private string _name;
        private double? _size;

        internal Font(W.RunProperties baseProps)
        {
            Base = baseProps;
        }

        internal Font Clone()
        {
            Font f = new Font(null == Base ? null : (W.RunProperties)Base.CloneNode(true));
            f._name = _name;
            f._size = _size;
            return f;
        }

        internal bool NameSet { get { return null != _name; } }

        internal bool SizeSet { get { return _size.HasValue; } }

        /// <summary>A copy with the same values set over other run properties.</summary>
        internal Font WithBase(W.RunProperties baseProps)
        {
            Font f = Clone();
            f.Base = baseProps;
            return f;
        }

        /// <summary>
        /// Aspose.Words reports the font name in effect through styles and document defaults. This
        /// getter reads only the run's own properties and gives an empty string where they name no
        /// font.
        /// </summary>
        public string Name
        {
            get
            {
                if (null != _name) return _name;
                W.RunFonts fonts = null == Base ? null : Base.GetFirstChild<W.RunFonts>();
                if (null == fonts) return "";
                return fonts.Ascii?.Value ?? fonts.EastAsia?.Value ?? fonts.HighAnsi?.Value ?? "";
            }
            set { _name = value; }
        }

        public double Size
        {
            get
            {
                // The size ignores styles and defaults in the same way: with no size set or read
                // it is 10, where Aspose.Words gives the inherited size.
                if (_size.HasValue) return _size.Value;
                W.FontSize sz = null == Base ? null : Base.GetFirstChild<W.FontSize>();
                double half;
                if (null != sz && null != sz.Val && double.TryParse(sz.Val.Value, out half)) return half / 2;
                return 10;
            }
            set { _size = value; }
        }

        /// <summary>The run properties to write: those read, with the values set here laid over them.</summary>
        internal W.RunProperties ToXml()
        {
            W.RunProperties rPr = null == Base ? new W.RunProperties() : (W.RunProperties)Base.CloneNode(true);
            if (null != _name)
                rPr.RunFonts = new W.RunFonts { Ascii = _name, HighAnsi = _name, EastAsia = _name, ComplexScript = _name };
            if (_size.HasValue)
            {
                string half = ((int)Math.Round(_size.Value * 2)).ToString();
                rPr.FontSize = new W.FontSize { Val = half };
                rPr.FontSizeComplexScript = new W.FontSizeComplexScript { Val = half };
            }
            return rPr.HasChildren ? rPr : null;
        }
    }

    public class ParagraphFormat
    {
        /// <summary>Paragraph properties as read (or null), under the values set here.</summary>
        internal W.ParagraphProperties Base;
        private ParagraphAlignment? _alignment;
        private double? _lineSpacing;
        private LineSpacingRule? _lineSpacingRule;
        private bool? _pageBreakBefore;

        internal ParagraphFormat(W.ParagraphProperties baseProps)
        {
            Base = baseProps;
        }

        internal ParagraphFormat Clone()
        {
            ParagraphFormat f = new ParagraphFormat(null == Base ? null : (W.ParagraphProperties)Base.CloneNode(true));
            f._alignment = _alignment;
            f._lineSpacing = _lineSpacing;
            f._lineSpacingRule = _lineSpacingRule;
            f._pageBreakBefore = _pageBreakBefore;
            return f;
        }

        internal bool AlignmentSet { get { return _alignment.HasValue; } }

        internal bool SpacingSet { get { return _lineSpacing.HasValue || _lineSpacingRule.HasValue; } }

        internal bool PageBreakBeforeSet { get { return _pageBreakBefore.HasValue; } }

        /// <summary>A copy with the same values set over other paragraph properties.</summary>
        internal ParagraphFormat WithBase(W.ParagraphProperties baseProps)
        {
            ParagraphFormat f = Clone();
            f.Base = baseProps;
            return f;
        }

        public ParagraphAlignment Alignment
        {
            get
            {
                // Alignment, LineSpacing, LineSpacingRule and PageBreakBefore read only the
                // paragraph's own properties, not those inherited from its style, which
                // Aspose.Words takes into account.
                if (_alignment.HasValue) return _alignment.Value;
                W.Justification jc = null == Base ? null : Base.Justification;
                if (null == jc || null == jc.Val) return ParagraphAlignment.Left;
                string v = jc.Val.InnerText;
                if ("center" == v) return ParagraphAlignment.Center;
                if ("right" == v || "end" == v) return ParagraphAlignment.Right;
                // Aspose.Words has a separate Distributed alignment; this stub reports distribute
                // as Justify.
                if ("both" == v || "distribute" == v) return ParagraphAlignment.Justify;
                return ParagraphAlignment.Left;
            }
            set { _alignment = value; }
        }

        /// <summary>In points; with the Multiple rule 12 points make one line.</summary>
        public double LineSpacing
        {
            get
            {
                if (_lineSpacing.HasValue) return _lineSpacing.Value;
                W.SpacingBetweenLines sp = null == Base ? null : Base.SpacingBetweenLines;
                double line;
                if (null != sp && null != sp.Line && double.TryParse(sp.Line.Value, out line)) return line / 20;
                return 12;
            }
            set { _lineSpacing = value; }
        }

        public LineSpacingRule LineSpacingRule
        {
            get
            {
                if (_lineSpacingRule.HasValue) return _lineSpacingRule.Value;
                W.SpacingBetweenLines sp = null == Base ? null : Base.SpacingBetweenLines;
                if (null == sp || null == sp.LineRule) return LineSpacingRule.Multiple;
                string v = sp.LineRule.InnerText;
                return "exact" == v ? LineSpacingRule.Exactly : ("atLeast" == v ? LineSpacingRule.AtLeast : LineSpacingRule.Multiple);
            }
            set { _lineSpacingRule = value; }
        }

        public bool PageBreakBefore
        {
            get
            {
                if (_pageBreakBefore.HasValue) return _pageBreakBefore.Value;
                W.PageBreakBefore pb = null == Base ? null : Base.PageBreakBefore;
                return null != pb && (null == pb.Val || pb.Val.Value);
            }
            set { _pageBreakBefore = value; }
        }

        /// <summary>The paragraph properties to write: those read, with the values set here laid over them.</summary>
        internal W.ParagraphProperties ToXml()
        {
            W.ParagraphProperties pPr = null == Base ? new W.ParagraphProperties() : (W.ParagraphProperties)Base.CloneNode(true);
            if (_alignment.HasValue)
            {
                W.JustificationValues jc = W.JustificationValues.Left;
                if (ParagraphAlignment.Center == _alignment.Value) jc = W.JustificationValues.Center;
                else if (ParagraphAlignment.Right == _alignment.Value) jc = W.JustificationValues.Right;
                else if (ParagraphAlignment.Justify == _alignment.Value) jc = W.JustificationValues.Both;
                pPr.Justification = new W.Justification { Val = jc };
            }
            if (_lineSpacing.HasValue || _lineSpacingRule.HasValue)
            {
                W.SpacingBetweenLines sp = pPr.SpacingBetweenLines;
                if (null == sp) pPr.SpacingBetweenLines = sp = new W.SpacingBetweenLines();
                LineSpacingRule rule = LineSpacingRule;
                sp.Line = ((int)Math.Round(LineSpacing * 20)).ToString();
                sp.LineRule = LineSpacingRule.Exactly == rule ? W.LineSpacingRuleValues.Exact
                    : (LineSpacingRule.AtLeast == rule ? W.LineSpacingRuleValues.AtLeast : W.LineSpacingRuleValues.Auto);
            }
            if (_pageBreakBefore.HasValue)
                pPr.PageBreakBefore = _pageBreakBefore.Value ? new W.PageBreakBefore() : null;
            return pPr.HasChildren ? pPr : null;
        }
    }
}
