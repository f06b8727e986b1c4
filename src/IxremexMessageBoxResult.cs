/*
 * Dialog results where cancel is zero, so a default-initialized value means cancel.
 */
namespace GarroRa
{
    /// <summary>
    /// 自定义对话框的返回值
    /// </summary>
    public enum IxremexMessageBoxResult
    {
        Result_Cancel = 0,

        Result_Ok = 1
    }


}
