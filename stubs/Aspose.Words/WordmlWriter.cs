/*
 * A stand-in for Aspose.Words (paid licence, not used here): writes the node tree as a
 * WordprocessingML package through DocumentFormat.OpenXml, whatever the file's extension or the
 * SaveFormat asked for (a binary Word 97-2003 file can't be written here). A document that was
 * opened from a file is written into a copy of that package, so the parts this stand-in doesn't
 * model (theme, numbering, settings, pictures of kept pieces) stay as they were.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Words.Tables;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace Aspose.Words
{
    internal class WordmlWriter
    {
        private readonly Document _doc;
        private readonly MainDocumentPart _main;
        private readonly Dictionary<string, int> _bookmarkIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _bookmarksWritten = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private uint _drawingId;
        private PageSetup _pageSetup;

        internal static void Write(Document doc, string path)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                WordprocessingDocument pkg;
                if (null != doc._sourcePackage)
                {
                    ms.Write(doc._sourcePackage, 0, doc._sourcePackage.Length);
                    ms.Position = 0;
                    pkg = WordprocessingDocument.Open(ms, true);
                    // A template or macro-enabled source is saved here with the plain document
                    // content type, whatever the target extension. Aspose.Words instead writes the
                    // format chosen by the extension or SaveFormat, such as .dotx, .docm, .doc or
                    // .pdf.
                    if (WordprocessingDocumentType.Document != pkg.DocumentType)
                        pkg.ChangeDocumentType(WordprocessingDocumentType.Document);
                }
                else
                {
                    pkg = WordprocessingDocument.Create(ms, WordprocessingDocumentType.Document);
                    pkg.AddMainDocumentPart();
                }
                using (pkg)
                {
                    new WordmlWriter(doc, pkg.MainDocumentPart).WriteAll();
                }
                File.WriteAllBytes(path, ms.ToArray());
            }
        }

        private WordmlWriter(Document doc, MainDocumentPart main)
        {
            _doc = doc;
            _main = main;
            // bookmark ids, numbered in document order, for the starts that have an end
            HashSet<string> ended = new HashSet<string>(doc.Descendants().OfType<BookmarkEnd>().Select(e => e._name), StringComparer.OrdinalIgnoreCase);
            foreach (BookmarkStart s in doc.Descendants().OfType<BookmarkStart>())
            {
                if (ended.Contains(s._name) && !_bookmarkIds.ContainsKey(s._name))
                    _bookmarkIds.Add(s._name, _bookmarkIds.Count);
            }
            // picture ids after those of the pieces kept as read
            _drawingId = doc.Descendants().OfType<RawNode>().SelectMany(r => r.Element.Descendants<DW.DocProperties>())
                .Select(p => null == p.Id ? 0U : p.Id.Value).DefaultIfEmpty(0U).Max();
        }

        private void WriteAll()
        {
            WriteStyles();
            W.Body body = new W.Body();
            List<Section> sections = _doc._children.OfType<Section>().ToList();
            for (int i = 0; i < sections.Count; i++)
            {
                Section section = sections[i];
                _pageSetup = section._pageSetup;
                if (null != section.Body)
                    WriteBlocks(section.Body, body, _main);
                if (!(body.LastChild is W.Paragraph))
                    body.AppendChild(new W.Paragraph());
                W.SectionProperties sectPr = WriteSectionProperties(section);
                if (i < sections.Count - 1)
                {
                    W.Paragraph last = (W.Paragraph)body.LastChild;
                    if (null == last.ParagraphProperties)
                        last.ParagraphProperties = new W.ParagraphProperties();
                    last.ParagraphProperties.SectionProperties = sectPr;
                }
                else
                {
                    body.AppendChild(sectPr);
                }
            }
            if (null == _main.Document)
            {
                _main.Document = new W.Document(body);
                Declare(_main.Document);
            }
            else
            {
                // the root keeps the namespace declarations the kept pieces may need
                W.Body old = _main.Document.Body;
                if (null == old) _main.Document.AppendChild(body);
                else { old.InsertBeforeSelf(body); old.Remove(); }
            }
            _main.Document.Save();
        }

        private static readonly string[] Namespaces =
        {
            "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main",
            "r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships",
            "wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing",
            "a", "http://schemas.openxmlformats.org/drawingml/2006/main",
            "pic", "http://schemas.openxmlformats.org/drawingml/2006/picture",
        };

        /// <summary>Declares the prefixes of what is written once on the part's root.</summary>
        private static void Declare(OpenXmlElement root)
        {
            for (int i = 0; i < Namespaces.Length; i += 2)
            {
                if (null == root.LookupNamespace(Namespaces[i]))
                    root.AddNamespaceDeclaration(Namespaces[i], Namespaces[i + 1]);
            }
        }

        #region styles
        private void WriteStyles()
        {
            Style normal = _doc._styles[StyleIdentifier.Normal];
            Style tableNormal = _doc._styles[StyleIdentifier.TableNormal];
            StyleDefinitionsPart part = _main.StyleDefinitionsPart ?? _main.AddNewPart<StyleDefinitionsPart>();
            W.Styles root = part.Styles ?? new W.Styles();
            root.RemoveAllChildren<W.Style>();

            // The Normal style's values set here go into the document defaults, under the table
            // styles, so that a table style's font still shows in its table.
            W.DocDefaults defaults = root.DocDefaults;
            if (null == defaults)
            {
                defaults = new W.DocDefaults();
                root.InsertAt(defaults, 0);
            }
            W.RunPropertiesDefault rDefault = defaults.RunPropertiesDefault ?? (defaults.RunPropertiesDefault = new W.RunPropertiesDefault());
            W.RunProperties rBase = null == rDefault.RunPropertiesBaseStyle ? null
                : new W.RunProperties(rDefault.RunPropertiesBaseStyle.ChildElements.Select(e => e.CloneNode(true)));
            W.RunProperties rNew = normal.Font.WithBase(rBase).ToXml();
            rDefault.RunPropertiesBaseStyle = null == rNew ? null : new W.RunPropertiesBaseStyle(rNew.ChildElements.Select(e => e.CloneNode(true)));
            W.ParagraphPropertiesDefault pDefault = defaults.ParagraphPropertiesDefault ?? (defaults.ParagraphPropertiesDefault = new W.ParagraphPropertiesDefault());
            W.ParagraphProperties pBase = null == pDefault.ParagraphPropertiesBaseStyle ? null
                : new W.ParagraphProperties(pDefault.ParagraphPropertiesBaseStyle.ChildElements.Select(e => e.CloneNode(true)));
            W.ParagraphProperties pNew = normal.ParagraphFormat.WithBase(pBase).ToXml();
            pDefault.ParagraphPropertiesBaseStyle = null == pNew ? null : new W.ParagraphPropertiesBaseStyle(pNew.ChildElements.Select(e => e.CloneNode(true)));

            foreach (Style s in _doc._styles._items)
            {
                W.Style e = null == s.Base ? new W.Style() : (W.Style)s.Base.CloneNode(true);
                e.Type = "table" == s.Type ? W.StyleValues.Table : ("character" == s.Type ? W.StyleValues.Character
                    : ("numbering" == s.Type ? W.StyleValues.Numbering : W.StyleValues.Paragraph));
                e.StyleId = s.StyleId;
                e.Default = s.IsDefault ? (OnOffValue)true : null;
                e.StyleName = new W.StyleName { Val = s.Name };
                W.RunProperties rPr;
                W.ParagraphProperties pPr;
                if (s == normal)
                {
                    rPr = null == s.Font.Base ? null : (W.RunProperties)s.Font.Base.CloneNode(true);
                    pPr = null == s.ParagraphFormat.Base ? null : (W.ParagraphProperties)s.ParagraphFormat.Base.CloneNode(true);
                    if (null != rPr && s.Font.NameSet) rPr.RunFonts = null;
                    if (null != rPr && s.Font.SizeSet) { rPr.FontSize = null; rPr.FontSizeComplexScript = null; }
                    if (null != pPr && s.ParagraphFormat.AlignmentSet) pPr.Justification = null;
                    if (null != pPr && s.ParagraphFormat.SpacingSet) pPr.SpacingBetweenLines = null;
                    if (null != pPr && s.ParagraphFormat.PageBreakBeforeSet) pPr.PageBreakBefore = null;
                }
                else
                {
                    rPr = s.Font.ToXml();
                    pPr = s.ParagraphFormat.ToXml();
                }
                e.StyleParagraphProperties = (null == pPr || !pPr.HasChildren) ? null
                    : new W.StyleParagraphProperties(pPr.ChildElements.Select(x => x.CloneNode(true)));
                e.StyleRunProperties = (null == rPr || !rPr.HasChildren) ? null
                    : new W.StyleRunProperties(rPr.ChildElements.Select(x => x.CloneNode(true)));
                if ("table" == s.Type && null == s.Base)
                {
                    e.StyleTableProperties = new W.StyleTableProperties(
                        new W.TableIndentation { Width = 0, Type = W.TableWidthUnitValues.Dxa },
                        new W.TableCellMarginDefault(
                            new W.TopMargin { Width = "0", Type = W.TableWidthUnitValues.Dxa },
                            new W.TableCellLeftMargin { Width = 108, Type = W.TableWidthValues.Dxa },
                            new W.BottomMargin { Width = "0", Type = W.TableWidthUnitValues.Dxa },
                            new W.TableCellRightMargin { Width = 108, Type = W.TableWidthValues.Dxa }));
                }
                root.AppendChild(e);
            }
            if (null == part.Styles) part.Styles = root;
            part.Styles.Save();
        }
        #endregion

        #region sections, headers and footers
        private W.SectionProperties WriteSectionProperties(Section section)
        {
            W.SectionProperties sectPr = section._pageSetup.ToXml();
            sectPr.RemoveAllChildren<W.HeaderReference>();
            sectPr.RemoveAllChildren<W.FooterReference>();
            List<OpenXmlElement> refs = new List<OpenXmlElement>();
            foreach (HeaderFooter hf in section._children.OfType<HeaderFooter>().OrderBy(h => h.IsHeader ? 0 : 1))
            {
                W.HeaderFooterValues type = (HeaderFooterType.HeaderFirst == hf.HeaderFooterType || HeaderFooterType.FooterFirst == hf.HeaderFooterType)
                    ? W.HeaderFooterValues.First
                    : ((HeaderFooterType.HeaderEven == hf.HeaderFooterType || HeaderFooterType.FooterEven == hf.HeaderFooterType)
                        ? W.HeaderFooterValues.Even : W.HeaderFooterValues.Default);
                string id = WriteHeaderFooter(hf);
                refs.Add(hf.IsHeader ? (OpenXmlElement)new W.HeaderReference { Type = type, Id = id } : new W.FooterReference { Type = type, Id = id });
            }
            for (int i = refs.Count - 1; i >= 0; i--)
                sectPr.PrependChild(refs[i]);
            return sectPr;
        }

        /// <summary>Writes a header or footer into the part it was read from, or a new part; returns the relationship id.</summary>
        private string WriteHeaderFooter(HeaderFooter hf)
        {
            OpenXmlPart part = null;
            if (null != hf.SourceRelId)
                _main.TryGetPartById(hf.SourceRelId, out part);
            if (hf.IsHeader)
            {
                HeaderPart hp = part as HeaderPart ?? _main.AddNewPart<HeaderPart>();
                W.Header root = hp.Header ?? new W.Header();
                Declare(root);
                root.RemoveAllChildren();
                WriteBlocks(hf, root, hp);
                if (!root.HasChildren) root.AppendChild(new W.Paragraph());
                if (null == hp.Header) hp.Header = root;
                hp.Header.Save();
                return _main.GetIdOfPart(hp);
            }
            FooterPart fp = part as FooterPart ?? _main.AddNewPart<FooterPart>();
            W.Footer froot = fp.Footer ?? new W.Footer();
            Declare(froot);
            froot.RemoveAllChildren();
            WriteBlocks(hf, froot, fp);
            if (!froot.HasChildren) froot.AppendChild(new W.Paragraph());
            if (null == fp.Footer) fp.Footer = froot;
            fp.Footer.Save();
            return _main.GetIdOfPart(fp);
        }
        #endregion

        #region blocks
        private void WriteBlocks(CompositeNode story, OpenXmlCompositeElement dst, OpenXmlPart part)
        {
            foreach (Node n in story._children)
            {
                if (n is Paragraph)
                    dst.AppendChild(WriteParagraph((Paragraph)n, part));
                else if (n is Table)
                    dst.AppendChild(WriteTable((Table)n, part));
                else if (n is RawNode)
                    dst.AppendChild(((RawNode)n).Element.CloneNode(true));
            }
        }

        private W.Paragraph WriteParagraph(Paragraph p, OpenXmlPart part)
        {
            W.Paragraph e = new W.Paragraph();
            W.ParagraphProperties pPr = p.ParagraphFormat.ToXml();
            if (null != pPr) e.AppendChild(pPr);
            foreach (Node n in p._children)
            {
                OpenXmlElement inline = WriteInline(n, part);
                if (null != inline) e.AppendChild(inline);
            }
            return e;
        }

        private OpenXmlElement WriteInline(Node n, OpenXmlPart part)
        {
            if (n is Run)
                return TextRun(((Run)n).Font, ((Run)n)._text);
            // a name is written once: its first start and the first end after it
            if (n is BookmarkStart)
            {
                int id;
                string name = ((BookmarkStart)n)._name;
                return _bookmarkIds.TryGetValue(name, out id) && _bookmarksWritten.Add("s" + name)
                    ? new W.BookmarkStart { Id = id.ToString(), Name = name } : null;
            }
            if (n is BookmarkEnd)
            {
                int id;
                string name = ((BookmarkEnd)n)._name;
                return _bookmarkIds.TryGetValue(name, out id) && _bookmarksWritten.Contains("s" + name) && _bookmarksWritten.Add("e" + name)
                    ? new W.BookmarkEnd { Id = id.ToString() } : null;
            }
            if (n is FieldNode)
            {
                FieldNode f = (FieldNode)n;
                string[] words = f.Code.Trim().Split(new[] { ' ' }, 2);
                string code = " " + words[0].ToUpperInvariant() + (1 < words.Length ? " " + words[1] : "") + " ";
                return new W.SimpleField(TextRun(f._font, f.Result ?? "")) { Instruction = code };
            }
            if (n is Shape)
                return PictureRun((Shape)n, part);
            if (n is RawNode)
                return ((RawNode)n).Element.CloneNode(true);
            return null;
        }

        /// <summary>A run for text: tabs, line, page breaks are written as their own elements.</summary>
        private static W.Run TextRun(Font font, string text)
        {
            W.Run run = new W.Run();
            W.RunProperties rPr = font.ToXml();
            if (null != rPr) run.AppendChild(rPr);
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : '\0';
                if (i < text.Length && '\t' != c && '\v' != c && '\n' != c && '\r' != c && '\f' != c)
                    continue;
                if (start < i)
                    run.AppendChild(new W.Text(text.Substring(start, i - start)) { Space = SpaceProcessingModeValues.Preserve });
                if ('\t' == c) run.AppendChild(new W.TabChar());
                else if ('\f' == c) run.AppendChild(new W.Break { Type = W.BreakValues.Page });
                else if (i < text.Length) run.AppendChild(new W.Break());
                start = i + 1;
            }
            return run;
        }

        private W.Run PictureRun(Shape shape, OpenXmlPart part)
        {
            ImagePart image;
            if (part is HeaderPart) image = ((HeaderPart)part).AddImagePart(shape.ContentType);
            else if (part is FooterPart) image = ((FooterPart)part).AddImagePart(shape.ContentType);
            else image = ((MainDocumentPart)part).AddImagePart(shape.ContentType);
            using (MemoryStream data = new MemoryStream(shape.ImageBytes))
                image.FeedData(data);
            string relId = part.GetIdOfPart(image);
            long cx = (long)Math.Round(shape.Width * 12700), cy = (long)Math.Round(shape.Height * 12700);
            uint id = ++_drawingId;
            DW.Inline inline = new DW.Inline(
                new DW.Extent { Cx = cx, Cy = cy },
                new DW.EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L },
                new DW.DocProperties { Id = id, Name = "Picture " + id },
                new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }),
                new A.Graphic(new A.GraphicData(
                    new PIC.Picture(
                        new PIC.NonVisualPictureProperties(
                            new PIC.NonVisualDrawingProperties { Id = 0U, Name = "Picture " + id },
                            new PIC.NonVisualPictureDrawingProperties()),
                        new PIC.BlipFill(new A.Blip { Embed = relId }, new A.Stretch(new A.FillRectangle())),
                        new PIC.ShapeProperties(
                            new A.Transform2D(new A.Offset { X = 0L, Y = 0L }, new A.Extents { Cx = cx, Cy = cy }),
                            new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
            { DistanceFromTop = 0U, DistanceFromBottom = 0U, DistanceFromLeft = 0U, DistanceFromRight = 0U };
            return new W.Run(new W.Drawing(inline));
        }
        #endregion

        #region tables
        private W.Table WriteTable(Table t, OpenXmlPart part)
        {
            W.Table e = new W.Table();
            W.TableProperties tblPr = null == t.BaseProps ? new W.TableProperties() : (W.TableProperties)t.BaseProps.CloneNode(true);
            if (null != t._style)
                tblPr.TableStyle = new W.TableStyle { Val = t._style.StyleId };
            if (t._fitToWindow)
                tblPr.TableWidth = new W.TableWidth { Width = "5000", Type = W.TableWidthUnitValues.Pct };
            else if (null == tblPr.TableWidth)
                tblPr.TableWidth = new W.TableWidth { Width = "0", Type = W.TableWidthUnitValues.Auto };
            if (t._allowAutoFit.HasValue)
                tblPr.TableLayout = new W.TableLayout { Type = t._allowAutoFit.Value ? W.TableLayoutValues.Autofit : W.TableLayoutValues.Fixed };
            if (t._bordersCleared)
            {
                tblPr.TableBorders = new W.TableBorders(
                    new W.TopBorder { Val = W.BorderValues.Nil }, new W.LeftBorder { Val = W.BorderValues.Nil },
                    new W.BottomBorder { Val = W.BorderValues.Nil }, new W.RightBorder { Val = W.BorderValues.Nil },
                    new W.InsideHorizontalBorder { Val = W.BorderValues.Nil }, new W.InsideVerticalBorder { Val = W.BorderValues.Nil });
            }
            if (t._leftPadding.HasValue || t._topPadding.HasValue || t._rightPadding.HasValue || t._bottomPadding.HasValue)
            {
                tblPr.TableCellMarginDefault = new W.TableCellMarginDefault(
                    new W.TopMargin { Width = CellFormat.Twips(t.TopPadding).ToString(), Type = W.TableWidthUnitValues.Dxa },
                    new W.TableCellLeftMargin { Width = (short)CellFormat.Twips(t.LeftPadding), Type = W.TableWidthValues.Dxa },
                    new W.BottomMargin { Width = CellFormat.Twips(t.BottomPadding).ToString(), Type = W.TableWidthUnitValues.Dxa },
                    new W.TableCellRightMargin { Width = (short)CellFormat.Twips(t.RightPadding), Type = W.TableWidthValues.Dxa });
            }
            e.AppendChild(tblPr);

            List<Row> rows = t._children.OfType<Row>().ToList();
            e.AppendChild(Grid(t, rows));
            foreach (Row row in rows)
            {
                W.TableRow tr = new W.TableRow();
                W.TableRowProperties trPr = row.RowFormat.ToXml();
                if (null != trPr) tr.AppendChild(trPr);
                foreach (List<Cell> group in MergeGroups(row))
                    tr.AppendChild(WriteCell(group, part));
                if (!tr.Elements<W.TableCell>().Any())
                    tr.AppendChild(new W.TableCell(new W.Paragraph()));
                e.AppendChild(tr);
            }
            return e;
        }

        /// <summary>Cells joined by horizontal merging (First, then Previous ...) go together.</summary>
        private static List<List<Cell>> MergeGroups(Row row)
        {
            List<List<Cell>> groups = new List<List<Cell>>();
            foreach (Cell c in row._children.OfType<Cell>())
            {
                if (CellMerge.Previous == c.CellFormat.HorizontalMerge && 0 < groups.Count)
                    groups[groups.Count - 1].Add(c);
                else
                    groups.Add(new List<Cell> { c });
            }
            return groups;
        }

        private static int SpanOf(Cell c)
        {
            W.GridSpan span = null == c.CellFormat.Base ? null : c.CellFormat.Base.GridSpan;
            return (null != span && null != span.Val && 1 < span.Val.Value) ? span.Val.Value : 1;
        }

        private W.TableCell WriteCell(List<Cell> group, OpenXmlPart part)
        {
            int span = group.Sum(SpanOf);
            double? width = group.All(c => !c.CellFormat.PreferredWidth.IsAuto)
                ? group.Sum(c => c.CellFormat.PreferredWidth.Points) : (double?)null;
            W.TableCell tc = new W.TableCell(group[0].CellFormat.ToXml(span, width));
            WriteBlocks(group[0], tc, part);
            // what the merged cells hold is kept after the first cell's content
            foreach (Cell c in group.Skip(1))
            {
                if (0 < c.GetText().Trim('\a', '\r', ' ').Length)
                    WriteBlocks(c, tc, part);
            }
            if (!(tc.LastChild is W.Paragraph))
                tc.AppendChild(new W.Paragraph());
            return tc;
        }

        /// <summary>The table grid: the one read when it still fits, else one column per cell of the widest row.</summary>
        private W.TableGrid Grid(Table t, List<Row> rows)
        {
            List<List<Cell>> widest = new List<List<Cell>>();
            int columns = 0;
            foreach (Row row in rows)
            {
                int n = row._children.OfType<Cell>().Sum(SpanOf);
                if (n > columns)
                {
                    columns = n;
                    widest = row._children.OfType<Cell>().Select(c => new List<Cell> { c }).ToList();
                }
            }
            if (null != t.BaseGrid && t.BaseGrid.Elements<W.GridColumn>().Count() == columns)
                return (W.TableGrid)t.BaseGrid.CloneNode(true);
            double textWidth = _pageSetup.PageWidth - _pageSetup.LeftMargin - _pageSetup.RightMargin;
            W.TableGrid grid = new W.TableGrid();
            foreach (List<Cell> one in widest)
            {
                Cell c = one[0];
                int span = SpanOf(c);
                double w = c.CellFormat.PreferredWidth.IsAuto ? textWidth * span / Math.Max(1, columns) : c.CellFormat.PreferredWidth.Points;
                for (int i = 0; i < span; i++)
                    grid.AppendChild(new W.GridColumn { Width = CellFormat.Twips(w / span).ToString() });
            }
            return grid;
        }
        #endregion
    }
}
