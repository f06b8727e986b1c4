namespace GarroRa
{
    /// <summary>
    /// 单通道视图最右边的滚动波的模式
    /// </summary>
    public enum SingleWaveMode
    {
        /// <summary>
        /// 波形图
        /// </summary>
        WavePic,
        /// <summary>
        /// /频谱图
        /// </summary>
        SpectrumPic,
        /// <summary>
        /// /包络解调图
        /// </summary>
        Envelope
    }
}
