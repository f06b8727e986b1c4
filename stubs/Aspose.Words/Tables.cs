/*
 * A stand-in for Aspose.Words (paid licence, not used here): tables, rows, cells and their
 * formats. Every grid cell is a Cell node; horizontal merges (First / Previous) become one cell
 * spanning grid columns when written, vertical merges become vMerge restart / continue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words.Tables
{
    public class Table : CompositeNode
    {
        /// <summary>Table properties and grid as read (or null).</summary>
        internal W.TableProperties BaseProps;
        internal W.TableGrid BaseGrid;
        internal double? _leftPadding, _topPadding, _rightPadding, _bottomPadding;
        internal bool? _allowAutoFit;
        internal bool _fitToWindow;
        internal bool _bordersCleared;
        internal Style _style;

        internal Table(DocumentBase d) : base(d) { }

        public override NodeType NodeType { get { return NodeType.Table; } }

        internal override Node CloneSelf()
        {
            Table t = new Table(_doc);
            t.BaseProps = null == BaseProps ? null : (W.TableProperties)BaseProps.CloneNode(true);
            t.BaseGrid = null == BaseGrid ? null : (W.TableGrid)BaseGrid.CloneNode(true);
            t._leftPadding = _leftPadding; t._topPadding = _topPadding;
            t._rightPadding = _rightPadding; t._bottomPadding = _bottomPadding;
            t._allowAutoFit = _allowAutoFit;
            t._fitToWindow = _fitToWindow;
            t._bordersCleared = _bordersCleared;
            t._style = _style;
            return t;
        }

        public RowCollection Rows { get { return new RowCollection(this); } }

        public Row FirstRow { get { return _children.OfType<Row>().FirstOrDefault(); } }

        public Row LastRow { get { return _children.OfType<Row>().LastOrDefault(); } }

        public double LeftPadding { get { return _leftPadding ?? 5.4; } set { _leftPadding = value; } }

        public double TopPadding { get { return _topPadding ?? 0; } set { _topPadding = value; } }

        public double RightPadding { get { return _rightPadding ?? 5.4; } set { _rightPadding = value; } }

        public double BottomPadding { get { return _bottomPadding ?? 0; } set { _bottomPadding = value; } }

        public bool AllowAutoFit { get { return _allowAutoFit ?? true; } set { _allowAutoFit = value; } }

        /// <summary>AutoFitToWindow: the table takes the full width between the page margins.</summary>
        public void AutoFit(AutoFitBehavior b)
        {
            // The behavior argument is ignored, so every call marks the table to fit the window.
            // Aspose.Words applies AutoFitToContents, FixedColumnWidths or AutoFitToWindow as
            // asked.
            _fitToWindow = true;
        }

        public Style Style { get { return _style; } set { _style = value; } }

        /// <summary>Takes every border off the table and its cells.</summary>
        public void ClearBorders()
        {
            _bordersCleared = true;
            foreach (Node n in Descendants())
            {
                Cell c = n as Cell;
                if (null != c && c.ParentRow.ParentTable == this)
                    c.CellFormat.Borders.LineStyle = LineStyle.None;
            }
        }
    }

    public class RowCollection
    {
        private readonly Table _table;

        internal RowCollection(Table table)
        {
            _table = table;
        }

        public int Count { get { return _table._children.OfType<Row>().Count(); } }

        public Row this[int i]
        {
            get
            {
                List<Row> rows = _table._children.OfType<Row>().ToList();
                // An index below zero or past the end gives null. Aspose.Words instead counts a
                // negative index from the end, so -1 is the last row.
                return (0 <= i && i < rows.Count) ? rows[i] : null;
            }
        }
    }

    public class Row : CompositeNode
    {
        internal RowFormat _format = new RowFormat(null);

        internal Row(DocumentBase d) : base(d) { }

        public override NodeType NodeType { get { return NodeType.Row; } }

        internal override Node CloneSelf()
        {
            Row r = new Row(_doc);
            r._format = _format.Clone();
            return r;
        }

        public RowFormat RowFormat { get { return _format; } }

        public CellCollection Cells { get { return new CellCollection(this); } }

        public Cell FirstCell { get { return _children.OfType<Cell>().FirstOrDefault(); } }

        public Table ParentTable { get { return _parent as Table; } }

        /// <summary>The text of the cells, then the row end '\a'.</summary>
        public override string GetText()
        {
            return base.GetText() + "\a";
        }
    }

    public class CellCollection
    {
        private readonly Row _row;

        internal CellCollection(Row row)
        {
            _row = row;
        }

        public int Count { get { return _row._children.OfType<Cell>().Count(); } }

        public Cell this[int i]
        {
            get
            {
                List<Cell> cells = _row._children.OfType<Cell>().ToList();
                // An index below zero or past the end gives null. Aspose.Words instead counts a
                // negative index from the end, so -1 is the last cell.
                return (0 <= i && i < cells.Count) ? cells[i] : null;
            }
        }

        public void Add(Node n)
        {
            _row.AppendChild(n);
        }
    }

    public class Cell : CompositeNode
    {
        internal CellFormat _format = new CellFormat(null);

        internal Cell(DocumentBase d) : base(d) { }

        public override NodeType NodeType { get { return NodeType.Cell; } }

        internal override Node CloneSelf()
        {
            Cell c = new Cell(_doc);
            c._format = _format.Clone();
            return c;
        }

        public CellFormat CellFormat { get { return _format; } }

        public ParagraphCollection Paragraphs { get { return new ParagraphCollection(this); } }

        public Paragraph FirstParagraph { get { return _children.OfType<Paragraph>().FirstOrDefault(); } }

        public Row ParentRow { get { return _parent as Row; } }

        /// <summary>The text of the paragraphs; it ends with the cell end '\a' (also when the cell is empty).</summary>
        public override string GetText()
        {
            string text = base.GetText();
            return text.EndsWith("\a") ? text : text + "\a";
        }
    }

    public class CellFormat
    {
        /// <summary>Cell properties as read (or null), under the values set here.</summary>
        internal W.TableCellProperties Base;
        private readonly BorderCollection _borders = new BorderCollection();
        private PreferredWidth _width;
        private CellVerticalAlignment? _valign;
        private CellMerge? _vmerge, _hmerge;
        internal double? _left, _top, _right, _bottom;

        internal CellFormat(W.TableCellProperties baseProps)
        {
            Base = baseProps;
        }

        internal CellFormat Clone()
        {
            CellFormat f = new CellFormat(null == Base ? null : (W.TableCellProperties)Base.CloneNode(true));
            f._borders.CopyFrom(_borders);
            f._width = _width;
            f._valign = _valign;
            f._vmerge = _vmerge;
            f._hmerge = _hmerge;
            f._left = _left; f._top = _top; f._right = _right; f._bottom = _bottom;
            return f;
        }

        public BorderCollection Borders { get { return _borders; } }

        public PreferredWidth PreferredWidth
        {
            get
            {
                if (null != _width) return _width;
                W.TableCellWidth w = null == Base ? null : Base.TableCellWidth;
                double dxa;
                // Only a width in twips (type dxa, or no type) is read. A percent or other width
                // reads as Auto, whereas Aspose.Words returns a percent preferred width for it.
                if (null != w && null != w.Width && (null == w.Type || "dxa" == w.Type.InnerText) && double.TryParse(w.Width.Value, out dxa))
                    return PreferredWidth.FromPoints(dxa / 20);
                return PreferredWidth.Auto;
            }
            set { _width = value; }
        }

        public CellVerticalAlignment VerticalAlignment
        {
            get
            {
                if (_valign.HasValue) return _valign.Value;
                W.TableCellVerticalAlignment v = null == Base ? null : Base.TableCellVerticalAlignment;
                if (null == v || null == v.Val) return CellVerticalAlignment.Top;
                string s = v.Val.InnerText;
                return "center" == s ? CellVerticalAlignment.Center : ("bottom" == s ? CellVerticalAlignment.Bottom : CellVerticalAlignment.Top);
            }
            set { _valign = value; }
        }

        public CellMerge VerticalMerge
        {
            get
            {
                if (_vmerge.HasValue) return _vmerge.Value;
                W.VerticalMerge m = null == Base ? null : Base.VerticalMerge;
                if (null == m) return CellMerge.None;
                return (null != m.Val && "restart" == m.Val.InnerText) ? CellMerge.First : CellMerge.Previous;
            }
            set { _vmerge = value; }
        }

        public CellMerge HorizontalMerge
        {
            get
            {
                if (_hmerge.HasValue) return _hmerge.Value;
                W.HorizontalMerge m = null == Base ? null : Base.HorizontalMerge;
                if (null == m) return CellMerge.None;
                return (null != m.Val && "restart" == m.Val.InnerText) ? CellMerge.First : CellMerge.Previous;
            }
            set { _hmerge = value; }
        }

        public double LeftPadding { get { return _left ?? 0; } set { _left = value; } }

        public double TopPadding { get { return _top ?? 0; } set { _top = value; } }

        public double RightPadding { get { return _right ?? 0; } set { _right = value; } }

        public double BottomPadding { get { return _bottom ?? 0; } set { _bottom = value; } }

        /// <summary>
        /// The cell properties to write for a cell spanning <paramref name="span"/> grid columns
        /// (horizontal merges are written as spans), <paramref name="width"/> points wide or null.
        /// </summary>
        internal W.TableCellProperties ToXml(int span, double? width)
        {
            W.TableCellProperties tcPr = null == Base ? new W.TableCellProperties() : (W.TableCellProperties)Base.CloneNode(true);
            if (width.HasValue)
                tcPr.TableCellWidth = new W.TableCellWidth { Width = Twips(width.Value).ToString(), Type = W.TableWidthUnitValues.Dxa };
            tcPr.GridSpan = 1 < span ? new W.GridSpan { Val = span } : null;
            tcPr.HorizontalMerge = null;
            CellMerge v = VerticalMerge;
            tcPr.VerticalMerge = CellMerge.None == v ? null
                : new W.VerticalMerge { Val = CellMerge.First == v ? W.MergedCellValues.Restart : W.MergedCellValues.Continue };
            if (_borders.IsSet)
            {
                bool none = LineStyle.None == _borders.LineStyle;
                string color = string.Format("{0:X2}{1:X2}{2:X2}", _borders.Color.R, _borders.Color.G, _borders.Color.B);
                Func<W.BorderType, W.BorderType> border = b =>
                {
                    b.Val = none ? W.BorderValues.Nil : W.BorderValues.Single;
                    if (!none) { b.Size = 4U; b.Space = 0U; b.Color = color; }
                    return b;
                };
                tcPr.TableCellBorders = new W.TableCellBorders(border(new W.TopBorder()), border(new W.LeftBorder()),
                    border(new W.BottomBorder()), border(new W.RightBorder()));
            }
            if (_valign.HasValue)
            {
                tcPr.TableCellVerticalAlignment = new W.TableCellVerticalAlignment
                {
                    Val = CellVerticalAlignment.Center == _valign.Value ? W.TableVerticalAlignmentValues.Center
                        : (CellVerticalAlignment.Bottom == _valign.Value ? W.TableVerticalAlignmentValues.Bottom : W.TableVerticalAlignmentValues.Top)
                };
            }
            if (_left.HasValue || _top.HasValue || _right.HasValue || _bottom.HasValue)
            {
                tcPr.TableCellMargin = new W.TableCellMargin(
                    new W.TopMargin { Width = Twips(TopPadding).ToString(), Type = W.TableWidthUnitValues.Dxa },
                    new W.LeftMargin { Width = Twips(LeftPadding).ToString(), Type = W.TableWidthUnitValues.Dxa },
                    new W.BottomMargin { Width = Twips(BottomPadding).ToString(), Type = W.TableWidthUnitValues.Dxa },
                    new W.RightMargin { Width = Twips(RightPadding).ToString(), Type = W.TableWidthUnitValues.Dxa });
            }
            return tcPr;
        }

        internal static int Twips(double points)
        {
            return (int)Math.Round(points * 20);
        }
    }

    public class BorderCollection
    {
        private LineStyle? _lineStyle;
        private System.Drawing.Color? _color;

        internal void CopyFrom(BorderCollection b)
        {
            _lineStyle = b._lineStyle;
            _color = b._color;
        }

        internal bool IsSet { get { return _lineStyle.HasValue || _color.HasValue; } }

        public LineStyle LineStyle { get { return _lineStyle ?? LineStyle.None; } set { _lineStyle = value; } }

        public System.Drawing.Color Color { get { return _color ?? System.Drawing.Color.Black; } set { _color = value; } }
    }

    public class PreferredWidth
    {
        internal readonly double Points;
        internal readonly bool IsAuto;

        private PreferredWidth(double points, bool isAuto)
        {
            Points = points;
            IsAuto = isAuto;
        }

        internal static readonly PreferredWidth Auto = new PreferredWidth(0, true);

        public static PreferredWidth FromPoints(double v)
        {
            return new PreferredWidth(v, false);
        }
    }

    public class RowFormat
    {
        /// <summary>Row properties as read (or null), under the values set here.</summary>
        internal W.TableRowProperties Base;
        private HeightRule? _rule;
        private double? _height;

        internal RowFormat(W.TableRowProperties baseProps)
        {
            Base = baseProps;
        }

        internal RowFormat Clone()
        {
            RowFormat f = new RowFormat(null == Base ? null : (W.TableRowProperties)Base.CloneNode(true));
            f._rule = _rule;
            f._height = _height;
            return f;
        }

        /// <summary>Copies the values set on another row format (the builder's) onto this one.</summary>
        internal void SetFrom(RowFormat f)
        {
            if (f._rule.HasValue) _rule = f._rule;
            if (f._height.HasValue) _height = f._height;
        }

        private W.TableRowHeight BaseHeight { get { return null == Base ? null : Base.GetFirstChild<W.TableRowHeight>(); } }

        public HeightRule HeightRule
        {
            get
            {
                if (_rule.HasValue) return _rule.Value;
                W.TableRowHeight h = BaseHeight;
                if (null == h) return HeightRule.Auto;
                if (null != h.HeightType && "exact" == h.HeightType.InnerText) return HeightRule.Exactly;
                return (null != h.HeightType && "auto" == h.HeightType.InnerText) ? HeightRule.Auto : HeightRule.AtLeast;
            }
            set { _rule = value; }
        }

        public double Height
        {
            get
            {
                if (_height.HasValue) return _height.Value;
                W.TableRowHeight h = BaseHeight;
                return (null != h && null != h.Val) ? h.Val.Value / 20.0 : 0;
            }
            set { _height = value; }
        }

        /// <summary>The row properties to write: those read, with the height set here laid over them.</summary>
        internal W.TableRowProperties ToXml()
        {
            W.TableRowProperties trPr = null == Base ? new W.TableRowProperties() : (W.TableRowProperties)Base.CloneNode(true);
            if (_rule.HasValue || _height.HasValue)
            {
                trPr.RemoveAllChildren<W.TableRowHeight>();
                HeightRule rule = HeightRule;
                trPr.AppendChild(new W.TableRowHeight
                {
                    Val = (uint)CellFormat.Twips(Height),
                    HeightType = HeightRule.Exactly == rule ? W.HeightRuleValues.Exact
                        : (HeightRule.Auto == rule ? W.HeightRuleValues.Auto : W.HeightRuleValues.AtLeast)
                });
            }
            return trPr.HasChildren ? trPr : null;
        }
    }
}
