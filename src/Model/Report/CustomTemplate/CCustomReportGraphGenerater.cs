/*
 * Switches the application-wide print settings to custom-report mode for the object's lifetime. It
 * uses a ReportSingle to prepare report data for a file, then passes the page items and a target
 * Word node to ExportNormalToWord. The constructor saves copies of App.PrintContentInfo and
 * App.PrintPageInfo before changing them. Finished restores both and disposes the report, so it
 * must follow the last export.
 */
namespace GarroRa.Model.Report.CustomTemplate
{
    /// <summary>
    /// 自定义报表里用的图形，生成器
    /// </summary>
    public class CCustomReportGraphGenerater
    {
        /// <summary>
        /// 备份打印内容
        /// </summary>
        private PrintContentInfo _printContentInfoBk;

        /// <summary>
        /// 备份打印页信息
        /// </summary>
        private PrintPageInfo _printPageInfoBk;

        /// <summary>
        /// 报表对象
        /// </summary>
        private ReportSingle _reportSingle;

        private string _strTmpFilePath = "";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="IsPrintHoleLine"></param>
        /// <param name="IsPrintGrayGraph"></param>
        /// <param name="IsPrintTubeWiringGraph"></param>
        public CCustomReportGraphGenerater(bool IsPrintHoleLine, bool IsPrintGrayGraph, bool IsPrintTubeWiringGraph)
        {
            _printContentInfoBk = new PrintContentInfo(App.PrintContentInfo);
            App.PrintContentInfo.SetCustomReportContentInfo(IsPrintHoleLine, IsPrintGrayGraph, IsPrintTubeWiringGraph);

            _printPageInfoBk = new PrintPageInfo(App.PrintPageInfo);
            App.PrintPageInfo.ShouldReservedOneLine = true;

            _reportSingle = new ReportSingle();
        }

        /// <summary>
        /// 将图拷贝到剪切板
        /// </summary>
        /// <param name="insertAfterNode"></param>
        /// <param name="objFile"></param>
        public void ExportGraphTableToClipboard(Aspose.Words.Node insertAfterNode, myAppFile objFile)
        {
            // No export happens when PrepareData returns false.
            if (_reportSingle.PrepareData(ReportCarrierTypes.ExportToWord, objFile))
            {
                ExportNormalToWord generater = new ExportNormalToWord();
                generater.DoExportToOtherWord(insertAfterNode, _reportSingle.PageItems);
            }
        }

        /// <summary>
        /// 结束使用该类之前调用。
        /// </summary>
        public void Finished()
        {
            // 还原PrintContentInfo
            App.PrintContentInfo.Copy(_printContentInfoBk);
            // The backups are cleared once restored, so Finished is meant to run once per
            // instance.
            _printContentInfoBk = null;

            // 还原PrintPageInfo
            App.PrintPageInfo.Copy(_printPageInfoBk);
            _printPageInfoBk = null;

            _reportSingle.Dispose();
        }
    }
}
