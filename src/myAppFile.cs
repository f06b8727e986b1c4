/*
 * SKELETON (lead): compile surface only; the open-file issue fills every body.
 */
using System;
using System.Collections.Generic;

namespace GarroRa
{
    /// <summary>
    /// 设备参数：采样间隔（µs）及采样长度（点数）
    /// </summary>
    public class MachinePara
    {
        public float Interval { get; set; }

        public int SampleLen { get; set; }
    }

    /// <summary>
    /// 当前打开的数据文件
    /// </summary>
    public class myAppFile
    {
        public myAppFile()
        {
        }

        public bool IsOpenFile { get; set; }

        public string FileDir { get; set; }

        public string FileName { get; set; }

        public APTFileHeader APTFileHeader { get; set; }

        public MachinePara Machinepara { get; set; }

        public ExperimentBaseParameter Experimentpara { get; set; }

        public ChannelParameters Chnnparas { get; set; }

        public ProjectInfoParameter ProjectInfoParameter { get; set; }

        public AnalisizeResult Analysizeres { get; set; }

        public ExperimentalData ExperimentData { get; set; }

        public List<EccentricityData> EccentricityLst { get; set; }

        public float ShiftStep { get; set; }

        public int VaildSampleLen { get; set; }

        public int SelectedIndex { get; set; }

        public int ProfileCount { get; set; }

        public float MaxDepth { get; set; }

        public bool OpenFile(string path) { throw new NotImplementedException("skeleton"); }

        public void Save(string path) { throw new NotImplementedException("skeleton"); }

        public void Close() { throw new NotImplementedException("skeleton"); }

        public ProfileDataCollections GetProfileDataByIndex(int index) { throw new NotImplementedException("skeleton"); }

        public DataElement GetDepthData(int profile, int depthIndex) { throw new NotImplementedException("skeleton"); }

        public int DeepCount() { throw new NotImplementedException("skeleton"); }

        public float DepthByIndex(int index) { throw new NotImplementedException("skeleton"); }

        public bool GetExportDepthRange(out int start, out int end) { throw new NotImplementedException("skeleton"); }

        public void SetInterception() { throw new NotImplementedException("skeleton"); }

        public void UpdateCrossSectionInfo(bool b) { throw new NotImplementedException("skeleton"); }

        public bool GetCrossSectionInfo(CSampleCrossSectionInfo info) { throw new NotImplementedException("skeleton"); }

        public void UpdateSpeclDeepEccentrity(int index) { throw new NotImplementedException("skeleton"); }

        public void AdjustProfileShow() { throw new NotImplementedException("skeleton"); }

        public void AdjustSpeed(float airSpeed, bool bAirChange, float mudSpeed, bool bMudChange) { throw new NotImplementedException("skeleton"); }

        public float getSpeedRadiobyDeep(float depth) { throw new NotImplementedException("skeleton"); }

        public int IdealSampleLen(float f) { throw new NotImplementedException("skeleton"); }

        public int GetMaxDelayTimeLength(int profile) { throw new NotImplementedException("skeleton"); }

        public int GetMaxRadiusByProfileNum(int profile) { throw new NotImplementedException("skeleton"); }

        public float GetRealTimeMaxRadius() { throw new NotImplementedException("skeleton"); }

        public float GetMaxDelay() { throw new NotImplementedException("skeleton"); }

        public void HandleDigitalWave(float interval, bool isLowFilter, int lowFilterHz, bool isHighFilter, int highFilterHz, bool isExpAmplify, int expStartT, int expValue) { throw new NotImplementedException("skeleton"); }

        public void timeAmend(float t, bool b, bool[] profiles) { throw new NotImplementedException("skeleton"); }
    }
}
