/*
 * Stand-in for Aspose.Cells.Worksheet / Cells / Cell (Aspose.Cells: paid licence, not used).
 * Rows and columns are 0-based here, 1-based in ClosedXML underneath.
 */
using ClosedXML.Excel;

namespace Aspose.Cells
{
    public class Worksheet
    {
        internal Worksheet(IXLWorksheet sheet)
        {
            Cells = new Cells(sheet);
        }

        public Cells Cells { get; }
    }

    public class Cells
    {
        private readonly IXLWorksheet _sheet;

        internal Cells(IXLWorksheet sheet)
        {
            _sheet = sheet;
        }

        public Cell this[int row, int column]
        {
            get { return new Cell(_sheet.Cell(row + 1, column + 1)); }
        }

        public void Merge(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            _sheet.Range(firstRow + 1, firstColumn + 1, firstRow + totalRows, firstColumn + totalColumns).Merge();
        }
    }

    public class Cell
    {
        private readonly IXLCell _cell;

        internal Cell(IXLCell cell)
        {
            _cell = cell;
        }

        public void PutValue(string stringValue)
        {
            _cell.SetValue(stringValue);
        }

        /// <summary>
        /// Aspose.Cells applies the whole style; this stub sets only center alignment, a non-empty
        /// font name, a positive size and boldness, keeping the cell's other settings.
        /// </summary>
        public void SetStyle(Style style)
        {
            IXLStyle s = _cell.Style;
            if (style.HorizontalAlignment == TextAlignmentType.Center)
            {
                s.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            }
            if (!string.IsNullOrEmpty(style.Font.Name))
            {
                s.Font.FontName = style.Font.Name;
            }
            if (style.Font.Size > 0)
            {
                s.Font.FontSize = style.Font.Size;
            }
            s.Font.Bold = style.Font.IsBold;
        }
    }
}
