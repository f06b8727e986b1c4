/*
 * A stand-in for Aspose.Words (paid licence, not used here): the enumerations the program uses,
 * with the few extra values needed to read a WordprocessingML file back.
 */
namespace Aspose.Words
{
    public enum SaveFormat
    {
        /// <summary>Written as WordprocessingML all the same: a binary Word 97-2003 file can't be written here.</summary>
        Doc,
        /// <summary>WordprocessingML (Office Open XML).</summary>
        Docx,
    }

    public enum BreakType
    {
        ParagraphBreak,
        PageBreak,
        SectionBreakNewPage,
    }

    public enum HeaderFooterType
    {
        HeaderPrimary,
        FooterPrimary,
        HeaderFirst,
        FooterFirst,
        HeaderEven,
        FooterEven,
    }

    public enum ParagraphAlignment
    {
        Left,
        Center,
        Right,
        Justify,
    }

    public enum LineSpacingRule
    {
        AtLeast,
        Exactly,
        Multiple,
    }

    public enum HeightRule
    {
        AtLeast,
        Exactly,
        Auto,
    }

    public enum LineStyle
    {
        None,
        Single,
    }

    public enum StyleIdentifier
    {
        Normal,
        TableNormal,
    }

    public enum ImportFormatMode
    {
        KeepSourceFormatting,
    }

    public enum PaperSize
    {
        A4,
        Letter,
        Custom,
    }

    public enum SectionLayoutMode
    {
        Default,
        LineGrid,
    }
}

namespace Aspose.Words.Tables
{
    public enum CellMerge
    {
        None,
        First,
        Previous,
    }

    public enum CellVerticalAlignment
    {
        Top,
        Center,
        Bottom,
    }

    public enum AutoFitBehavior
    {
        AutoFitToWindow,
    }
}
