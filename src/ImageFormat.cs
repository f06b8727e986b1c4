namespace GarroRa
{
    /// <summary>
    /// 图片格式
    /// </summary>
   public enum ImageFormat
    {
        /// <summary>
        /// /JPG格式
        /// /// </summary>
        JPG,
        /// <summary>
        /// /BMP格式
        /// /// </summary>
        BMP,
        /// <summary>
        /// /PNG格式
        /// /// </summary>
        PNG,
        /// <summary>
        /// /GIF格式
        /// /// </summary>
        GIF,
        /// <summary>
        /// /TIF格式
        /// /// </summary>
        TIF
    }
}
