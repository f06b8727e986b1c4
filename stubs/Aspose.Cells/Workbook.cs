/*
 * Stand-in for Aspose.Cells.Workbook / WorksheetCollection / SaveFormat (Aspose.Cells: paid licence, not used).
 * Only what ExportToExcel.cs calls; the workbook is a ClosedXML workbook, saved as .xlsx.
 */
using System.IO;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    public enum SaveFormat
    {
        Xlsx,
    }

    public class Workbook
    {
        private readonly XLWorkbook _book = new XLWorkbook();

        public Workbook()
        {
            Worksheets = new WorksheetCollection(_book);
        }

        public WorksheetCollection Worksheets { get; }

        // 只写 .xlsx（SaveFormat 仅 Xlsx）；经流保存，文件名后缀不限
        public void Save(string fileName, SaveFormat saveFormat)
        {
            using (FileStream stream = File.Create(fileName))
            {
                _book.SaveAs(stream);
            }
        }
    }

    public class WorksheetCollection
    {
        private readonly XLWorkbook _book;

        internal WorksheetCollection(XLWorkbook book)
        {
            _book = book;
        }

        // 新工作簿有一张表 Sheet1；索引从 0 开始，索引到末尾之后时补表
        public Worksheet this[int index]
        {
            get
            {
                while (_book.Worksheets.Count <= index)
                {
                    _book.AddWorksheet("Sheet" + (_book.Worksheets.Count + 1));
                }
                return new Worksheet(_book.Worksheet(index + 1));
            }
        }
    }
}
