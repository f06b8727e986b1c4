namespace GarroRa
{
    /// <summary>
    /// 撤销入栈方式：在 UndoBeginOrEndPush(true) 与 UndoBeginOrEndPush(false) 之间的每一项都是
    /// 非首次入栈（UndoPushType 的 biginOrEnd 为 1）
    /// </summary>
    public static class UndoOrRedoType
    {
        /// <summary>
        /// 剖面数据快照
        /// </summary>
        public const int ProfileData = 1;

        /// <summary>
        /// 属性值
        /// </summary>
        public const int PropertyValue = 1;
    }

    /// <summary>
    /// 撤销入栈类型（同 UndoOrRedoType）
    /// </summary>
    public enum enumUndoType
    {
        /// <summary>
        /// 截取端点（HeadIndex、TailIndex、TestLength），成组入栈
        /// </summary>
        UndoEndPointType = 1
    }
}
