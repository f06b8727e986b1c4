using System;

namespace GarroRa
{
    /// <summary>
    /// 对话框消息类型
    /// </summary>
    public enum MIVMessageBoxType
    {
        /// <summary>
        /// String  和 param string[0] 为消息
        /// </summary>
        System,
        /// <summary>
        /// param object 无参数， 无返回值
        /// </summary>
       UIShell

    }
}
