/*
 * Stand-in for Aspose.Cells.Style / Font / TextAlignmentType (Aspose.Cells: paid licence, not used).
 * A style is a plain holder; Cell.SetStyle puts it on the ClosedXML cell.
 */
namespace Aspose.Cells
{
    public enum TextAlignmentType
    {
        General,
        Center,
    }

    public class Font
    {
        public string Name { get; set; }

        public double Size { get; set; }

        public bool IsBold { get; set; }
    }

    public class Style
    {
        public TextAlignmentType HorizontalAlignment { get; set; }

        public Font Font { get; } = new Font();
    }
}
