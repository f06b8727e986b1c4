/*
 * A stand-in for Aspose.Words (paid licence, not used here): reads a WordprocessingML package
 * (.docx, .dotx, .docm, .dotm, whatever the file is called) into the node tree through
 * DocumentFormat.OpenXml. A binary Word 97-2003 .doc/.dot can't be read here. Paragraphs, runs,
 * bookmarks, simple fields, tables, sections, headers/footers and styles become nodes; what this
 * stand-in doesn't model (hyperlinks, drawings, complex field codes, content controls' wrappers)
 * is kept as a piece written back as it was. A bookmark start or end that lies between
 * paragraphs, rows or cells is moved into the next (start) or last (end) paragraph.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Words.Tables;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    internal class WordmlReader
    {
        private readonly Document _doc;
        private readonly Dictionary<string, string> _bookmarkNames = new Dictionary<string, string>();
        private readonly List<Node> _pending = new List<Node>();
        private Paragraph _lastParagraph;

        internal static void Read(Document doc, string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            // The check only accepts a zip package and throws NotSupportedException for anything
            // else, while Aspose.Words detects the format itself and also loads binary Word
            // 97-2003 documents and templates.
            if (4 > bytes.Length || 'P' != bytes[0] || 'K' != bytes[1])
                throw new NotSupportedException(path + " is not a WordprocessingML (Office Open XML) file; a binary Word 97-2003 document or template can't be read here.");
            doc._sourcePackage = bytes;
            using (MemoryStream ms = new MemoryStream(bytes, false))
            using (WordprocessingDocument pkg = WordprocessingDocument.Open(ms, false))
            {
                new WordmlReader(doc).ReadAll(pkg.MainDocumentPart);
            }
        }

        private WordmlReader(Document doc)
        {
            _doc = doc;
        }

        private void ReadAll(MainDocumentPart main)
        {
            W.Styles styles = null == main.StyleDefinitionsPart ? null : main.StyleDefinitionsPart.Styles;
            if (null != styles)
            {
                foreach (W.Style s in styles.Elements<W.Style>())
                {
                    string id = null == s.StyleId ? "" : s.StyleId.Value;
                    _doc._styles._items.Add(new Style((W.Style)s.CloneNode(true), id, null == s.Type ? "paragraph" : s.Type.InnerText,
                        null == s.StyleName || null == s.StyleName.Val ? id : s.StyleName.Val.Value, null != s.Default && s.Default.Value));
                }
            }

            Section section = NewSection();
            W.Body body = main.Document.Body;
            foreach (OpenXmlElement e in null == body ? Enumerable.Empty<OpenXmlElement>() : Flatten(body.ChildElements))
            {
                if (e is W.SectionProperties)
                {
                    EndSection(main, section, (W.SectionProperties)e);
                    continue;
                }
                ReadBlock(e, section.Body);
                W.ParagraphProperties pPr = e is W.Paragraph ? ((W.Paragraph)e).ParagraphProperties : null;
                if (null != pPr && null != pPr.SectionProperties)
                {
                    EndSection(main, section, pPr.SectionProperties);
                    section = NewSection();
                }
            }
            // a body ending in a section break still gets its last (empty) section
            FlushPending();
            foreach (Section s in _doc._children.OfType<Section>())
            {
                if (!(s.Body.LastChild is Paragraph))
                    s.Body.AppendChild(new Paragraph(_doc));
            }
        }

        private Section NewSection()
        {
            Section section = new Section(_doc);
            section.AppendChild(new Body(_doc));
            _doc.AppendChild(section);
            return section;
        }

        private void EndSection(MainDocumentPart main, Section section, W.SectionProperties sectPr)
        {
            section._pageSetup = new PageSetup((W.SectionProperties)sectPr.CloneNode(true));
            foreach (OpenXmlElement r in sectPr.ChildElements)
            {
                W.HeaderReference hr = r as W.HeaderReference;
                W.FooterReference fr = r as W.FooterReference;
                string id = null != hr ? hr.Id : (null != fr ? fr.Id : null);
                OpenXmlPart part;
                if (null == id || !main.TryGetPartById(id, out part))
                    continue;
                string type = null != hr ? (null == hr.Type ? "default" : hr.Type.InnerText) : (null == fr.Type ? "default" : fr.Type.InnerText);
                HeaderFooterType t = null != hr
                    ? ("first" == type ? HeaderFooterType.HeaderFirst : ("even" == type ? HeaderFooterType.HeaderEven : HeaderFooterType.HeaderPrimary))
                    : ("first" == type ? HeaderFooterType.FooterFirst : ("even" == type ? HeaderFooterType.FooterEven : HeaderFooterType.FooterPrimary));
                OpenXmlPartRootElement root = part.RootElement;
                if (null == root || null != section.GetHeaderFooter(t))
                    continue;
                HeaderFooter hf = new HeaderFooter(_doc, t) { SourceRelId = id };
                section.AppendChild(hf);
                foreach (OpenXmlElement e in Flatten(root.ChildElements))
                    ReadBlock(e, hf);
                FlushPending();
            }
        }

        /// <summary>Elements inside wrappers that only group (content controls, custom XML, tracked insertions).</summary>
        private static IEnumerable<OpenXmlElement> Flatten(IEnumerable<OpenXmlElement> elements)
        {
            foreach (OpenXmlElement e in elements)
            {
                if (e is W.SdtBlock || e is W.SdtRun || e is W.SdtRow || e is W.SdtCell)
                {
                    OpenXmlElement content = e.ChildElements.FirstOrDefault(c => c is W.SdtContentBlock || c is W.SdtContentRun
                        || c is W.SdtContentRow || c is W.SdtContentCell);
                    if (null != content)
                    {
                        foreach (OpenXmlElement x in Flatten(content.ChildElements)) yield return x;
                    }
                }
                else if (e is W.CustomXmlBlock || e is W.CustomXmlRun || e is W.CustomXmlRow || e is W.CustomXmlCell
                    || "smartTag" == e.LocalName || e is W.InsertedRun)
                {
                    foreach (OpenXmlElement x in Flatten(e.ChildElements.Where(c => !(c is W.CustomXmlProperties) && "smartTagPr" != c.LocalName)))
                        yield return x;
                }
                else if (!(e is W.ProofError) && !(e is W.SdtProperties) && !(e is W.SdtEndCharProperties))
                {
                    yield return e;
                }
            }
        }

        private void FlushPending()
        {
            if (0 == _pending.Count || null == _lastParagraph)
                return;
            foreach (Node n in _pending)
                _lastParagraph.AppendChild(n);
            _pending.Clear();
        }

        private bool ReadBookmark(OpenXmlElement e, CompositeNode dst)
        {
            W.BookmarkStart bs = e as W.BookmarkStart;
            if (null != bs)
            {
                string id = null == bs.Id ? "" : bs.Id.Value;
                string name = null == bs.Name ? "" : bs.Name.Value;
                _bookmarkNames[id] = name;
                Node start = new BookmarkStart(_doc, name);
                if (null != dst) dst.AppendChild(start); else _pending.Add(start);
                return true;
            }
            W.BookmarkEnd be = e as W.BookmarkEnd;
            if (null != be)
            {
                string name;
                if (null != be.Id && _bookmarkNames.TryGetValue(be.Id.Value, out name))
                {
                    Node end = new BookmarkEnd(_doc, name);
                    if (null != dst) dst.AppendChild(end);
                    else if (null != _lastParagraph) _lastParagraph.AppendChild(end);
                    else _pending.Add(end);
                }
                return true;
            }
            return false;
        }

        #region blocks
        private void ReadBlock(OpenXmlElement e, CompositeNode dst)
        {
            if (ReadBookmark(e, null))
                return;
            if (e is W.Paragraph)
                dst.AppendChild(ReadParagraph((W.Paragraph)e));
            else if (e is W.Table)
                dst.AppendChild(ReadTable((W.Table)e));
            else if (!(e is W.SectionProperties))
                dst.AppendChild(new RawNode(_doc, e.CloneNode(true)));
        }

        private Paragraph ReadParagraph(W.Paragraph e)
        {
            Paragraph p = new Paragraph(_doc);
            if (null != e.ParagraphProperties)
            {
                W.ParagraphProperties pPr = (W.ParagraphProperties)e.ParagraphProperties.CloneNode(true);
                pPr.SectionProperties = null;
                p._format = new ParagraphFormat(pPr);
            }
            foreach (Node n in _pending)
                p.AppendChild(n);
            _pending.Clear();
            foreach (OpenXmlElement c in Flatten(e.ChildElements))
            {
                if (c is W.ParagraphProperties || ReadBookmark(c, p))
                    continue;
                // Aspose.Words turns complex field codes and hyperlinks into FieldStart,
                // FieldSeparator and FieldEnd nodes, and drawings into Shape nodes, but here all
                // of them fall to the last branch and stay RawNode pieces that cannot be edited.
                if (c is W.Run)
                    ReadRun((W.Run)c, p);
                else if (c is W.SimpleField)
                    p.AppendChild(ReadSimpleField((W.SimpleField)c));
                else
                    p.AppendChild(new RawNode(_doc, c.CloneNode(true)));
            }
            _lastParagraph = p;
            return p;
        }

        /// <summary>Text, tabs and breaks become runs; anything else in the run is kept as a piece of its own.</summary>
        private void ReadRun(W.Run e, Paragraph p)
        {
            W.RunProperties rPr = e.RunProperties;
            StringBuilder text = new StringBuilder();
            Action flush = () =>
            {
                if (0 == text.Length) return;
                Run run = new Run(_doc, text.ToString());
                run._font = new Font(null == rPr ? null : (W.RunProperties)rPr.CloneNode(true));
                p.AppendChild(run);
                text.Clear();
            };
            foreach (OpenXmlElement c in e.ChildElements)
            {
                // In this stub a soft hyphen is dropped, a no-break hyphen becomes a plain '-' and
                // a column break is read as a line break '\v'. Aspose.Words keeps these in the run
                // text as the ControlChar characters 31, 30 and 14.
                if (c is W.RunProperties || c is W.LastRenderedPageBreak || c is W.SoftHyphen)
                    continue;
                if (c is W.Text)
                    text.Append(c.InnerText);
                else if (c is W.TabChar || c is W.PositionalTab)
                    text.Append('\t');
                else if (c is W.NoBreakHyphen)
                    text.Append('-');
                else if (c is W.CarriageReturn)
                    text.Append('\v');
                else if (c is W.Break)
                    text.Append((null != ((W.Break)c).Type && "page" == ((W.Break)c).Type.InnerText) ? '\f' : '\v');
                else
                {
                    flush();
                    W.Run piece = new W.Run();
                    if (null != rPr) piece.AppendChild(rPr.CloneNode(true));
                    piece.AppendChild(c.CloneNode(true));
                    p.AppendChild(new RawNode(_doc, piece));
                }
            }
            flush();
        }

        private FieldNode ReadSimpleField(W.SimpleField e)
        {
            FieldNode f = new FieldNode(_doc, null == e.Instruction ? "" : e.Instruction.Value, e.InnerText);
            W.Run first = e.Elements<W.Run>().FirstOrDefault();
            if (null != first && null != first.RunProperties)
                f._font = new Font((W.RunProperties)first.RunProperties.CloneNode(true));
            return f;
        }
        #endregion

        #region tables
        private Table ReadTable(W.Table e)
        {
            Table t = new Table(_doc);
            W.TableProperties tblPr = e.GetFirstChild<W.TableProperties>();
            W.TableGrid grid = e.GetFirstChild<W.TableGrid>();
            t.BaseProps = null == tblPr ? null : (W.TableProperties)tblPr.CloneNode(true);
            t.BaseGrid = null == grid ? null : (W.TableGrid)grid.CloneNode(true);
            if (null != tblPr && null != tblPr.TableStyle && null != tblPr.TableStyle.Val)
                t._style = _doc._styles._items.FirstOrDefault(s => s.StyleId == tblPr.TableStyle.Val.Value);
            foreach (OpenXmlElement c in Flatten(e.ChildElements))
            {
                if (ReadBookmark(c, null))
                    continue;
                W.TableRow tr = c as W.TableRow;
                if (null == tr)
                    continue;
                Row row = new Row(_doc);
                if (null != tr.TableRowProperties)
                    row._format = new RowFormat((W.TableRowProperties)tr.TableRowProperties.CloneNode(true));
                t.AppendChild(row);
                foreach (OpenXmlElement rc in Flatten(tr.ChildElements))
                {
                    if (ReadBookmark(rc, null))
                        continue;
                    W.TableCell tc = rc as W.TableCell;
                    if (null == tc)
                        continue;
                    Cell cell = new Cell(_doc);
                    if (null != tc.TableCellProperties)
                        cell._format = new CellFormat((W.TableCellProperties)tc.TableCellProperties.CloneNode(true));
                    row.AppendChild(cell);
                    foreach (OpenXmlElement b in Flatten(tc.ChildElements))
                    {
                        if (!(b is W.TableCellProperties))
                            ReadBlock(b, cell);
                    }
                }
            }
            return t;
        }
        #endregion
    }
}
