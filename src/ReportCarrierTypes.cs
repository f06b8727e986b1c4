namespace GarroRa
{
    /// <summary>
    /// 报表载体类型枚举
    /// </summary>
    public enum ReportCarrierTypes
    {
        /// <summary>
        /// 打印预览
        /// </summary>
        PrintPreview,
        /// <summary>
        /// 直接打印
        /// </summary>
        PrintDirect,
        /// <summary>
        /// 导出到Word文档
        /// </summary>
        ExportToWord,
        /// <summary>
        /// 导出到位图文件
        /// </summary>
        ExportToBitmap,
        /// <summary>
        /// 确认界面
        /// </summary>
        ToConfirmUI

    }
}
