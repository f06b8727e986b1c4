/*
 * Fills a page-sized FlowDocument with report pages and shows or prints it with headers and
 * footers. LoadDocument loads the XAML document, sizes it from App.PrintPageInfo and lets the
 * renderer insert the pages. CreatePaginator then wraps the document's paginator in
 * PaginatorHeaderFooter. The window writes the result to a temporary XPS file that the viewer
 * displays, while Print sends it straight to the printer. The printer and ticket chosen in
 * PrinterSetting are static, so every later preview dialog and direct print reuses them until they
 * are chosen again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace GarroRa
{
    /// <summary>
    /// PrintPreviewWindow.xaml 的交互逻辑
    /// 报表页放入打印文档（documentXamlPath 所指的 FlowDocument），加页眉页脚后预览；
    /// 直接打印与打印机设置也在此
    /// </summary>
    public partial class PrintPreviewWindow : Window
    {
        //打印机设置选中的打印机及其设置，直接打印时使用；未设置时用默认打印机
        private static PrintQueue _printQueue = null;
        /// <summary>
        /// Set only together with _printQueue, when the settings dialog is confirmed, so it is used
        /// only when a queue is also set.
        /// </summary>
        private static PrintTicket _printTicket = null;

        /// <summary>
        /// Kept open while the window is shown, because the viewer reads its pages from the
        /// package; OnWindow_Closed closes it.
        /// </summary>
        private XpsDocument _xpsDocument = null;

        public PrintPreviewWindow(string documentXamlPath, List<ReportPageItem> pageItems, IDocumentRenderer renderer)
        {
            InitializeComponent();

            FlowDocument doc = LoadDocument(documentXamlPath, pageItems, renderer);
            // Empty page list, missing renderer or a resource that is not a FlowDocument leaves
            // the viewer empty.
            if (null == doc)
            {
                return;
            }

            //带页眉页脚的页写入临时 xps 文件，预览看到的即打印出的页
            string strXpsPath = App.TempPath + "\\PrintPreview.xps";
            // Removes the file from an earlier preview so the writer starts from a new package.
            if (File.Exists(strXpsPath))
            {
                File.Delete(strXpsPath);
            }
            _xpsDocument = new XpsDocument(strXpsPath, FileAccess.ReadWrite);
            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(_xpsDocument);
            writer.Write(CreatePaginator(doc));
            documentViewer.Document = _xpsDocument.GetFixedDocumentSequence();
        }

        /// <summary>
        /// 直接打印：报表页加页眉页脚后送到打印机设置选中的打印机
        /// </summary>
        public static void Print(string documentXamlPath, List<ReportPageItem> pageItems, IDocumentRenderer renderer)
        {
            FlowDocument doc = LoadDocument(documentXamlPath, pageItems, renderer);
            if (null == doc)
            {
                return;
            }

            // No dialog is shown; the job goes to the stored printer or, if none is set, the
            // default one, with the app name as job description.
            PrintDialog printDialog = NewPrintDialog();
            printDialog.PrintDocument(CreatePaginator(doc), App.sAppName);
        }

        /// <summary>
        /// 打印机设置：选中的打印机及其设置留给打印使用
        /// </summary>
        public static void PrinterSetting()
        {
            PrintDialog printDialog = NewPrintDialog();
            // ShowDialog returns bool?, so only OK stores the choice; Cancel keeps the earlier
            // one.
            if (true == printDialog.ShowDialog())
            {
                _printQueue = printDialog.PrintQueue;
                _printTicket = printDialog.PrintTicket;
            }
        }

        private static PrintDialog NewPrintDialog()
        {
            PrintDialog printDialog = new PrintDialog();
            if (null != _printQueue)
            {
                printDialog.PrintQueue = _printQueue;
                printDialog.PrintTicket = _printTicket;
            }
            return printDialog;
        }

        /// <summary>
        /// 载入打印文档，按页面设置排版，再由 renderer 插入报表页
        /// </summary>
        private static FlowDocument LoadDocument(string documentXamlPath, List<ReportPageItem> pageItems, IDocumentRenderer renderer)
        {
            // Returns null so both callers can do nothing.
            if (null == pageItems || 0 == pageItems.Count || null == renderer)
            {
                return null;
            }

            // LoadComponent needs a relative URI with forward slashes, so a Windows-style path is
            // converted first.
            FlowDocument doc = Application.LoadComponent(new Uri(documentXamlPath.Replace('\\', '/'), UriKind.Relative)) as FlowDocument;
            if (null == doc)
            {
                return null;
            }

            //A4 页面，边距与页眉页脚高度同 PrintPageInfo.MainViewPageHeight 的算法（毫米 => 像素）
            PrintPageInfo pageInfo = App.PrintPageInfo;
            doc.PageWidth = PrintPageInfo.MillimetersToPixels(pageInfo.PageWidth);
            doc.PageHeight = PrintPageInfo.MillimetersToPixels(pageInfo.PageHeight);
            // A column as wide as the page keeps the FlowDocument from splitting text into several
            // columns.
            doc.ColumnWidth = doc.PageWidth;
            // Top and bottom padding take the larger of margin and header or footer height, so
            // body text never runs under them; a 20 mm margin with a 25 mm header gives 25 mm.
            doc.PagePadding = new Thickness(
                PrintPageInfo.MillimetersToPixels(pageInfo.LeftMargin),
                PrintPageInfo.MillimetersToPixels(Math.Max(pageInfo.TopMargin, pageInfo.CalculateHeaderHeight())),
                PrintPageInfo.MillimetersToPixels(pageInfo.RightMargin),
                PrintPageInfo.MillimetersToPixels(Math.Max(pageInfo.BottomMargin, pageInfo.CalculateFooterHeight())));
            doc.LineHeight = pageInfo.LineHeightPixel;

            renderer.Render(doc, pageItems);
            return doc;
        }

        /// <summary>
        /// 文档的分页器外加页眉页脚
        /// </summary>
        private static DocumentPaginator CreatePaginator(FlowDocument doc)
        {
            DocumentPaginator paginator = ((IDocumentPaginatorSource)doc).DocumentPaginator;
            paginator.PageSize = new Size(doc.PageWidth, doc.PageHeight);
            // Paginates the whole document before wrapping, so the total page count is known
            // before any footer is drawn.
            paginator.ComputePageCount(); //页脚的总页数
            return new PaginatorHeaderFooter(paginator);
        }

        private void OnWindow_Closed(object sender, EventArgs e)
        {
            if (null != _xpsDocument)
            {
                _xpsDocument.Close();
                _xpsDocument = null;
            }
        }
    }
}
