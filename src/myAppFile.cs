/*
 * The open data file: reads a raw file (.AQO, versions 1–3) or a result file (.AQD, versions
 * 100–105) block by block through each block's own reader, builds the four profiles with their
 * hole lines, the eccentricity table and the cross-section results, and writes the newest result
 * version back. A file is, in this order: a 104-byte header (five 20-byte UTF-8 fields of
 * APTFileHeader, then the version as Int32), the 112-byte UpLoadPara block, a 12-byte machine block
 * (Interval Single in µs, SampleLen Int32, record count Int32), ExperimentBaseParameter (130 bytes
 * up to version 2, 200 after), the channel table of ChannelParameters (count byte, slot size Int32,
 * one slot per channel), ProjectInfoParameter (418 bytes); in a result file then AnalisizeResult
 * (275 bytes in version 100, 483 after) and one AnalysizedProfile slot of ProfileByte bytes per
 * channel; last the depth records (33-byte head up to version 2, 73 after, then SampleLen Int16
 * samples). Save crops copies of the profiles to the export range and leaves out the placeholder
 * depths, which OpenFile fills in again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GarroRa
{
    /// <summary>
    /// 设备参数：采样间隔（µs）及采样长度（点数）
    /// </summary>
    public class MachinePara
    {
        /// <summary>
        /// OpenFile rejects zero or negative values. IdealSampleLen and timeAmend divide a time by
        /// this value to get a number of samples.
        /// </summary>
        public float Interval { get; set; }

        /// <summary>
        /// Sets each depth record's size at two bytes per sample, and is the upper limit for
        /// VaildSampleLen.
        /// </summary>
        public int SampleLen { get; set; }
    }

    /// <summary>
    /// 当前打开的数据文件
    /// </summary>
    public class myAppFile
    {
        const int HeaderFieldLength = 20;   //文件头每个字段20字节
        /// <summary>
        /// The version Int32 follows the five text fields at offset 100. OpenFile reads it there
        /// and Save writes it there.
        /// </summary>
        const int HeaderLength = 5 * HeaderFieldLength + 4;
        const int UpLoadParaLength = 112;
        const int MachineParaLength = 12;
        const int ProjectInfoLength = 418;

        /// <summary>
        /// 上传参数块，原样读入、原样写回
        /// </summary>
        private byte[] _uploadbytes = new byte[UpLoadParaLength];
        /// <summary>
        /// Parsed from _uploadbytes in OpenFile. Save writes _uploadbytes, not this object, so
        /// changes made here are not saved.
        /// </summary>
        private UpLoadPara _uploadpara = new UpLoadPara();
        /// <summary>
        /// Holds one entry per channel, in channel-table order. Save writes each one as a
        /// ProfileByte-sized slot after the result block.
        /// </summary>
        private List<AnalysizedProfile> _analysizedprofiles = new List<AnalysizedProfile>();

        /// <summary>
        /// Gives every part except APTFileHeader an empty object, so the readers below have
        /// something to look at before a file is opened.
        /// </summary>
        public myAppFile()
        {
            Machinepara = new MachinePara();
            Experimentpara = new ExperimentBaseParameter();
            Chnnparas = new ChannelParameters();
            ProjectInfoParameter = new ProjectInfoParameter();
            Analysizeres = new AnalisizeResult();
            ExperimentData = new ExperimentalData();
            EccentricityLst = new List<EccentricityData>();
        }

        /// <summary>
        /// Set only by a successful OpenFile and cleared by Close. Save, GetProfileDataByIndex,
        /// AdjustSpeed, HandleDigitalWave and timeAmend do nothing while it is false.
        /// </summary>
        public bool IsOpenFile { get; set; }

        public string FileDir { get; set; }

        /// <summary>
        /// 文件名（不含扩展名）
        /// </summary>
        public string FileName { get; set; }

        public APTFileHeader APTFileHeader { get; set; }

        public MachinePara Machinepara { get; set; }

        public ExperimentBaseParameter Experimentpara { get; set; }

        public ChannelParameters Chnnparas { get; set; }

        public ProjectInfoParameter ProjectInfoParameter { get; set; }

        public AnalisizeResult Analysizeres { get; set; }

        public ExperimentalData ExperimentData { get; set; }

        /// <summary>
        /// UpdateCrossSectionInfo rebuilds it with one entry for every depth of profile 0. The list
        /// position equals the depth index, which GetCrossSectionInfo and UpdateSpeclDeepEccentrity
        /// rely on.
        /// </summary>
        public List<EccentricityData> EccentricityLst { get; set; }

        /// <summary>
        /// 深度步长（m），随测点间距（mm）
        /// </summary>
        public float ShiftStep
        {
            // For example, a Distance of 50 gives 0.05 per depth step.
            get { return Experimentpara.Distance / 1000f; }
        }

        /// <summary>
        /// 有效采样点数：打开时为整道，调整声速后为到达最大半径所需的点数（不超过整道）
        /// </summary>
        public int VaildSampleLen { get; set; }

        public int SelectedIndex { get; set; }

        /// <summary>
        /// The channel count, capped at ConstFactor.Profile_count. It bounds the profile loops in
        /// GetRealTimeMaxRadius and GetMaxDelay.
        /// </summary>
        public int ProfileCount { get; set; }

        /// <summary>
        /// 截取范围末端的深度
        /// </summary>
        public float MaxDepth
        {
            get { return ExperimentData[0] == null ? 0 : ExperimentData[0].MaxDepth; }
        }

        #region 打开、保存、关闭
        /// <summary>
        /// All sizes are checked against the buffer before Close runs, so most bad files fail with
        /// the previous file still loaded. A file with no depths fails after Close, so that file's
        /// data is already gone.
        /// </summary>
        public bool OpenFile(string path)
        {
            byte[] bytes;
            try
            {
                bytes = File.ReadAllBytes(path);
            }
            catch (Exception)
            {
                return false;
            }
            if (bytes.Length < HeaderLength)
            {
                return false;
            }
            // The version sits right after the five 20-byte text fields. The length check above
            // guarantees these four bytes exist.
            int version = BitConverter.ToInt32(bytes, 5 * HeaderFieldLength);
            // FILE_UNKNOW is rejected on its own because it passes the IsDefined test.
            if (version == (int)eFileVersion.FILE_UNKNOW || !Enum.IsDefined(typeof(eFileVersion), version))
            {
                return false;
            }
            int pos = HeaderLength;
            byte[] upload = ReadBlock(bytes, ref pos, UpLoadParaLength);
            byte[] machine = ReadBlock(bytes, ref pos, MachineParaLength);
            // The experiment block's size depends on the version, so the version must be read
            // first.
            byte[] experiment = ReadBlock(bytes, ref pos, version > 2 ? 200 : 130);
            // The five extra bytes are the channel count and the slot size, which are read
            // straight from the buffer next.
            if (experiment == null || pos + 5 > bytes.Length)
            {
                return false;
            }
            float interval = BitConverter.ToSingle(machine, 0);
            int sampleLen = BitConverter.ToInt32(machine, 4);
            int recordCount = BitConverter.ToInt32(machine, 8);
            int chnnCount = bytes[pos];
            int slotLength = BitConverter.ToInt32(bytes, pos + 1);
            // Rejects zero or negative sizes and counts before they are used in the allocations
            // and divisions below. The slot must be at least 18 bytes.
            if (interval <= 0 || sampleLen <= 0 || recordCount <= 0 || chnnCount == 0 || slotLength < 18)
            {
                return false;
            }
            // Takes the 5-byte prefix as well, so slot i starts at 5 + i * slotLength. For
            // example, slot 2 of 40-byte slots starts at 85.
            byte[] chnnTable = ReadBlock(bytes, ref pos, 5 + chnnCount * slotLength);
            byte[] project = ReadBlock(bytes, ref pos, ProjectInfoLength);
            if (project == null)
            {
                return false;
            }
            AnalisizeResult analysizeres = new AnalisizeResult();
            List<AnalysizedProfile> analysizedprofiles = new List<AnalysizedProfile>();
            if (version >= (int)eFileVersion.FILE_ANALIZED_ONE)
            {
                // Initialized receives the version so it can read the shorter layout of the first
                // result version.
                byte[] result = ReadBlock(bytes, ref pos, version == (int)eFileVersion.FILE_ANALIZED_ONE ? 275 : 483);
                if (result == null)
                {
                    return false;
                }
                analysizeres.Initialized(result, version);
                for (int i = 0; i < chnnCount; i++)
                {
                    // ProfileByte comes from the result block parsed just above, so that block
                    // must be read first. A size of zero makes the open fail.
                    byte[] profile = analysizeres.ProfileByte > 0 ? ReadBlock(bytes, ref pos, analysizeres.ProfileByte) : null;
                    if (profile == null)
                    {
                        return false;
                    }
                    AnalysizedProfile ap = new AnalysizedProfile();
                    ap.Initialized(profile);
                    analysizedprofiles.Add(ap);
                }
            }
            // For example, a version 3 file with 1024 samples has records of 73 + 2048 = 2121
            // bytes.
            int recordLength = (version > 2 ? 73 : 33) + sampleLen * 2;
            // The long cast keeps a large recordCount * recordLength product from overflowing int.
            if (pos + (long)recordCount * recordLength > bytes.Length)
            {
                return false;
            }

            //丢弃上一个文件的数据
            Close();
            // Each field is decoded from its fixed 20-byte slot.
            APTFileHeader = new APTFileHeader
            {
                companyflag = ReadString(bytes, 0),
                machinetype = ReadString(bytes, HeaderFieldLength),
                fileversion = ReadString(bytes, 2 * HeaderFieldLength),
                machinedate = ReadString(bytes, 3 * HeaderFieldLength),
                org_machinetype = ReadString(bytes, 4 * HeaderFieldLength)
            };
            // The raw block is kept so Save can write it back unchanged.
            _uploadbytes = upload;
            _uploadpara.Initialized(upload);
            Machinepara = new MachinePara() { Interval = interval, SampleLen = sampleLen };
            Experimentpara = new ExperimentBaseParameter();
            Experimentpara.Initialized(experiment, version);
            Chnnparas = new ChannelParameters();
            Chnnparas.ChnnTotal = (byte)chnnCount;
            Chnnparas.CByte = slotLength;
            for (int i = 0; i < chnnCount; i++)
            {
                byte[] slot = new byte[slotLength];
                Buffer.BlockCopy(chnnTable, 5 + i * slotLength, slot, 0, slotLength);
                Chnnparas.ChnnParaLst.Add(new ChannelPara(slot));
                // Raw files carry no analysed profiles, so each channel gets an empty one built
                // from its channel number.
                if (version < (int)eFileVersion.FILE_ANALIZED_ONE)
                {
                    analysizedprofiles.Add(new AnalysizedProfile(Chnnparas.ChnnParaLst[i].ChnnNum));
                }
            }
            _analysizedprofiles = analysizedprofiles;
            ProjectInfoParameter = new ProjectInfoParameter();
            ProjectInfoParameter.Initialized(project);
            Analysizeres = analysizeres;
            Analysizeres.IntializedProfileInfo(chnnCount);

            //按通道表的顺序绑定剖面，再逐条加入深度记录
            float step = Experimentpara.Distance;
            // The first argument is records per profile: 400 records over 4 channels gives 100.
            // The last argument is true when CollectDirect is 1.
            ExperimentData.Initialized(recordCount / chnnCount, recordLength, chnnCount, sampleLen, interval,
                Experimentpara.OriginDeep, Experimentpara.CollectDirect == 1);
            // Binds channel numbers and centre distances in table order, stopping at whichever
            // count is smaller.
            for (int i = 0; i < chnnCount && i < ExperimentData.ProfileDataLst.Count; i++)
            {
                ExperimentData[i].Chnnnum = Chnnparas.ChnnParaLst[i].ChnnNum;
                ExperimentData[i].CenterD = Chnnparas.ChnnParaLst[i].CenterDistance;
            }
            // Each record is copied out and handed over with the version, so its head can be read
            // in the right length.
            for (int i = 0; i < recordCount; i++)
            {
                byte[] record = new byte[recordLength];
                Buffer.BlockCopy(bytes, pos + i * recordLength, record, 0, recordLength);
                ExperimentData.AddDataElelment(record, step, version);
            }

            //由浅到深排列，补齐中间和开头的空深度，生成孔壁线
            foreach (ProfileDataCollections pdc in ExperimentData.ProfileDataLst)
            {
                // A profile that received no records is left without hole lines.
                if (pdc.DeepCount == 0)
                {
                    continue;
                }
                pdc.Sort(true);
                ExperimentData.MakeDataEleSeries(pdc.DataElementLst, step, 1);
                // The hole-line list and MaxRadius are reset so the per-depth calls rebuild them
                // from scratch for this file.
                pdc.HoleLineLst.Clear();
                pdc.MaxRadius = 0;
                for (int j = 0; j < pdc.DeepCount; j++)
                {
                    pdc.UpdateHoleLineInfo(j, interval, true, true);
                }
                pdc.InitalizedProfile(true);
                pdc.CalcAnalysisData(false);
            }
            if (DeepCount() == 0)
            {
                // Close is called again so the half-built data is dropped and IsOpenFile stays
                // false.
                Close();
                return false;
            }
            ExperimentData.DeepCount = DeepCount();
            ProfileCount = Math.Min(chnnCount, (int)ConstFactor.Profile_count);
            SelectedIndex = 0;
            FileDir = Path.GetDirectoryName(path);
            FileName = Path.GetFileNameWithoutExtension(path);
            IsOpenFile = true;
            if (version < (int)eFileVersion.FILE_ANALIZED_ONE)
            {
                // Raw files have no stored test length, so it comes from profile 0's range. For
                // example, indices 0 to 200 at a 0.05 step give 10.
                Analysizeres.TestLength = (ExperimentData[0].TailIndex - ExperimentData[0].HeadIndex) * ShiftStep;
            }
            if (Analysizeres.AirVelocity == 0)
            {
                //未调整过声速的文件：空气声速取自深度记录
                DataElement record = ExperimentData[0].DataElementLst.Find(x => x.IsVaild);
                if (record != null)
                {
                    // Both velocities take the first valid record's mud speed, so the two speeds
                    // start out equal.
                    Analysizeres.AirVelocity = Analysizeres.MudVelocity = record.MudVoiceSpeed;
                }
            }
            // Starts with the whole trace. AdjustSpeed later narrows it to the number of samples
            // needed for the maximum radius.
            VaildSampleLen = sampleLen;
            AdjustProfileShow();
            // Needs the hole lines built above. With true, it also writes the range results into
            // Analysizeres.
            UpdateCrossSectionInfo(true);
            return true;
        }

        /// <summary>
        /// 保存为最新的结果文件版本：只写截取范围内有采样数据的深度，深度从0起
        /// </summary>
        public void Save(string path)
        {
            if (!IsOpenFile || string.IsNullOrEmpty(path))
            {
                return;
            }
            List<DataElement> records = new List<DataElement>();
            foreach (ProfileDataCollections pdc in ExperimentData.ProfileDataLst)
            {
                if (pdc.DeepCount == 0)
                {
                    continue;
                }
                // Works on a clone, so the open profiles keep their full data and range after
                // saving.
                ProfileDataCollections crop = pdc.CloneTo();
                crop.HandleIncetertionForSave();
                // Records without samples (pDatas null) are left out of the file.
                records.AddRange(crop.DataElementLst.FindAll(x => x.pDatas != null));
            }

            using (MemoryStream ms = new MemoryStream())
            {
                byte[] header = new byte[HeaderLength];
                WriteString(header, 0, APTFileHeader.companyflag);
                WriteString(header, HeaderFieldLength, APTFileHeader.machinetype);
                WriteString(header, 2 * HeaderFieldLength, APTFileHeader.fileversion);
                WriteString(header, 3 * HeaderFieldLength, APTFileHeader.machinedate);
                WriteString(header, 4 * HeaderFieldLength, APTFileHeader.org_machinetype);
                // Always saved as FILE_ANALIZED_SIX, whatever version was opened.
                MyBitConvert.Int32InBytes((int)eFileVersion.FILE_ANALIZED_SIX, header, 5 * HeaderFieldLength);
                ms.Write(header, 0, header.Length);
                ms.Write(_uploadbytes, 0, UpLoadParaLength);

                byte[] machine = new byte[MachineParaLength];
                MyBitConvert.SingleInBytes(Machinepara.Interval, machine, 0);
                MyBitConvert.Int32InBytes(Machinepara.SampleLen, machine, 4);
                // The total of all profiles' kept records after cropping. OpenFile divides this by
                // the channel count to get records per profile.
                MyBitConvert.Int32InBytes(records.Count, machine, 8);
                ms.Write(machine, 0, machine.Length);

                byte[] block = new byte[200];
                // GetBytes returns the length it filled, and only that many bytes of the 200-byte
                // buffer are written.
                ms.Write(block, 0, Experimentpara.GetBytes(ref block));
                block = new byte[5 + Chnnparas.ChnnParaLst.Count * Chnnparas.CByte];
                ms.Write(block, 0, Chnnparas.GetBytes(ref block));
                block = new byte[ProjectInfoLength];
                ms.Write(block, 0, ProjectInfoParameter.GetBytes(ref block));
                block = new byte[483];
                ms.Write(block, 0, Analysizeres.GetBytes(ref block));
                foreach (AnalysizedProfile ap in _analysizedprofiles)
                {
                    // The buffer is at least ProfileByte long so the write below stays in bounds,
                    // and large enough for GetBytes. A longer profile is cut to ProfileByte bytes
                    // in the file.
                    block = new byte[Math.Max(Analysizeres.ProfileByte, ap.GetTotalBytes())];
                    ap.GetBytes(ref block, 0);
                    ms.Write(block, 0, Analysizeres.ProfileByte);
                }
                // One buffer, sized for the 73-byte head plus two bytes per sample, is reused for
                // every record.
                block = new byte[73 + Machinepara.SampleLen * 2];
                foreach (DataElement ele in records)
                {
                    ms.Write(block, 0, ele.GetBytes(ref block));
                }
                // The whole file is built in memory and written in one call. Write errors are not
                // caught here.
                File.WriteAllBytes(path, ms.ToArray());
            }
            // Updated only after the write succeeds, so a failed save keeps the old name.
            FileDir = Path.GetDirectoryName(path);
            FileName = Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// Empties the data lists but keeps the parameter objects and the header. A later OpenFile
        /// replaces them.
        /// </summary>
        public void Close()
        {
            ExperimentData.Clear(false);
            EccentricityLst.Clear();
            _analysizedprofiles.Clear();
            SelectedIndex = 0;
            IsOpenFile = false;
        }

        /// <summary>
        /// Returns null and leaves pos unchanged when the block does not fit. For example, pos 104
        /// and length 112 copy bytes 104–215 and move pos to 216.
        /// </summary>
        private static byte[] ReadBlock(byte[] bytes, ref int pos, int length)
        {
            if (length <= 0 || pos < 0 || pos + (long)length > bytes.Length)
            {
                return null;
            }
            byte[] block = new byte[length];
            Buffer.BlockCopy(bytes, pos, block, 0, length);
            pos += length;
            return block;
        }

        private static string ReadString(byte[] bytes, int start)
        {
            // Trailing NULs pad short values. A field that fills all 20 bytes has none to trim.
            return Encoding.UTF8.GetString(bytes, start, HeaderFieldLength).TrimEnd('\0');
        }

        private static void WriteString(byte[] bytes, int start, string value)
        {
            // A null value leaves the field as zeros.
            if (value == null)
            {
                return;
            }
            byte[] temp = Encoding.UTF8.GetBytes(value);
            // A value longer than 20 bytes is cut at 20 bytes.
            Buffer.BlockCopy(temp, 0, bytes, start, Math.Min(temp.Length, HeaderFieldLength));
        }
        #endregion

        #region 剖面、深度
        public ProfileDataCollections GetProfileDataByIndex(int index)
        {
            if (!IsOpenFile)
            {
                return null;
            }
            return ExperimentData[index];
        }

        public DataElement GetDepthData(int profile, int depthIndex)
        {
            ProfileDataCollections pdc = GetProfileDataByIndex(profile);
            // Returns null when no file is open.
            return pdc == null ? null : pdc[depthIndex];
        }

        /// <summary>
        /// 深度数（第一个剖面）
        /// </summary>
        public int DeepCount()
        {
            // Profile 0 stands for all profiles' depth count.
            return ExperimentData[0] == null ? 0 : ExperimentData[0].DeepCount;
        }

        public float DepthByIndex(int index)
        {
            return ExperimentData[0] == null ? 0 : ExperimentData[0].GetDeepValueByIndex(index);
        }

        /// <summary>
        /// 输出（截取）范围：第一个剖面的首尾下标
        /// </summary>
        public bool GetExportDepthRange(out int start, out int end)
        {
            start = 0;
            end = 0;
            ProfileDataCollections pdc = GetProfileDataByIndex(0);
            if (pdc == null || pdc.DeepCount == 0)
            {
                return false;
            }
            // All profiles share one range in SetInterception, so profile 0's indices stand for
            // the range.
            start = pdc.HeadIndex;
            end = pdc.TailIndex;
            return true;
        }

        /// <summary>
        /// 按App.WaveHandleHelper.InterceptionHeadI/TailI截取四个剖面，测试长度随之改变
        /// </summary>
        public void SetInterception()
        {
            int head = App.WaveHandleHelper.InterceptionHeadI;
            int tail = App.WaveHandleHelper.InterceptionTailI;
            for (int i = 0; i < (int)ConstFactor.Profile_count; i++)
            {
                ProfileDataCollections pdc = GetProfileDataByIndex(i);
                if (pdc == null || pdc.DeepCount == 0)
                {
                    continue;
                }
                // Each profile is clamped to its own depths, with head kept no greater than tail.
                // For example, head 10 and tail 500 on 300 depths give 10 to 299.
                pdc.TailIndex = Math.Min(tail, pdc.DeepCount - 1);
                pdc.HeadIndex = Math.Min(head, pdc.TailIndex);
                pdc.CalcAnalysisData(false);
            }
            // Uses the requested head and tail, not the clamped ones.
            Analysizeres.TestLength = (tail - head) * ShiftStep;
            UpdateCrossSectionInfo(true);
        }

        /// <summary>
        /// 按显示的剖面组合（App.DisplaySetting.ShowProfileNumI）设置各剖面是否显示
        /// </summary>
        public void AdjustProfileShow()
        {
            //每位一个剖面：X、X'、Y、Y'
            int[] masks = Analysizeres.nTestShape == 1 ? new int[] { 0x3, 0xC, 0x7, 0xB, 0xD, 0xE, 0xF } : new int[] { 0x3, 0xC, 0xF };
            int show = App.DisplaySetting.ShowProfileNumI;
            // For example, in shape 1 a setting of 2 picks 0x7, showing profiles 0–2. An
            // out-of-range setting shows all four.
            int mask = (show >= 0 && show < masks.Length) ? masks[show] : 0xF;
            for (int i = 0; i < (int)ConstFactor.Profile_count; i++)
            {
                if (ExperimentData[i] != null)
                {
                    ExperimentData[i].Show = (mask & (1 << i)) != 0;
                }
            }
        }
        #endregion

        #region 截面结果（直径、偏心度、垂直度）
        /// <summary>
        /// 重新计算每个深度的直径和偏心度；bUpdateResult为true时把截取范围内的结果写入Analysizeres
        /// </summary>
        public void UpdateCrossSectionInfo(bool bUpdateResult)
        {
            EccentricityLst.Clear();
            int start, end;
            if (!GetExportDepthRange(out start, out end))
            {
                return;
            }
            // The reference is the first valid depth inside the range, but entries are built for
            // every depth. They are all invalid when no valid depth exists (refIndex -1).
            int refIndex = FirstValidRow(start, end);
            int count = DeepCount();
            for (int i = 0; i < count; i++)
            {
                EccentricityLst.Add(CalcEccentricityData(i, refIndex));
            }
            CSampleCrossSectionInfo info = new CSampleCrossSectionInfo();
            // Analysizeres is left unchanged unless at least one depth in the range is valid.
            if (bUpdateResult && GetCrossSectionInfo(info))
            {
                Analysizeres.MaxRadius = (float)info.m_dMaxDiameter;
                Analysizeres.MinRadius = (float)info.m_dMinDiameter;
                Analysizeres.AvgRadius = (float)info.m_dAvgDiameter;
                Analysizeres.Eccentricity = (float)info.m_dMaxEccentricity;
                Analysizeres.VerticalDegree = (float)info.m_dMaxVerticalDegree;
            }
        }

        /// <summary>
        /// Reads EccentricityLst as left by UpdateCrossSectionInfo, so that must run first. Only
        /// valid entries inside both the range and the list count.
        /// </summary>
        public bool GetCrossSectionInfo(CSampleCrossSectionInfo info)
        {
            int start, end;
            if (info == null || !GetExportDepthRange(out start, out end))
            {
                return false;
            }
            double max = double.MinValue, min = double.MaxValue, sum = 0, maxEcc = 0;
            int n = 0;
            for (int i = start; i <= end && i < EccentricityLst.Count; i++)
            {
                EccentricityData data = EccentricityLst[i];
                if (!data.IsVaild)
                {
                    continue;
                }
                max = Math.Max(max, data.Diameter);
                min = Math.Min(min, data.Diameter);
                maxEcc = Math.Max(maxEcc, data.Eccentricity);
                sum += data.Diameter;
                n++;
            }
            if (n == 0)
            {
                return false;
            }
            info.m_dMaxDiameter = max;
            info.m_dMinDiameter = min;
            info.m_dAvgDiameter = sum / n;
            info.m_dMaxEccentricity = maxEcc;
            info.m_dMaxVerticalDegree = CalcVerticalDegree(start, end);
            info.m_nStartIndex = start;
            info.m_nEndIndex = end;
            return true;
        }

        public void UpdateSpeclDeepEccentrity(int index)
        {
            int start, end;
            if (index < 0 || index >= EccentricityLst.Count || !GetExportDepthRange(out start, out end))
            {
                return;
            }
            // Recomputes one depth against the same reference that UpdateCrossSectionInfo uses.
            EccentricityLst[index] = CalcEccentricityData(index, FirstValidRow(start, end));
        }

        /// <summary>
        /// 一个深度的直径和偏心度，偏心度以refIndex处的孔心为准
        /// </summary>
        private EccentricityData CalcEccentricityData(int index, int refIndex)
        {
            EccentricityData data = new EccentricityData(false, index, DepthByIndex(index));
            float[] m = new float[4];
            float[] m0 = new float[4];
            // With no reference, or when either depth has no usable hole lines, the entry stays
            // invalid, with only its index and depth.
            if (refIndex < 0 || !GetHoleLineM(index, m) || !GetHoleLineM(refIndex, m0))
            {
                return data;
            }
            int shape = Analysizeres.nTestShape;
            int show = App.DisplaySetting.ShowProfileNumI;
            data.IsVaild = true;
            data.Diameter = (float)CAlgorithm.CalcDiameter(m[0], m[1], m[2], m[3], shape, show);
            data.Eccentricity = (float)CAlgorithm.CalcEccentricity(m[0], m[1], m[2], m[3], m0[0], m0[1], m0[2], m0[3], shape, show);
            // Each axis diameter is the sum of its two opposite wall distances.
            data.DiameterX = m[0] + m[1];
            data.DiameterY = m[2] + m[3];
            return data;
        }

        /// <summary>
        /// 垂直度（%）：VStartDepth~VEndDepth（未设置时为截取范围）首尾有效深度的孔心偏移除以深度差
        /// </summary>
        private double CalcVerticalDegree(int start, int end)
        {
            if (Analysizeres.VEndDepth > Analysizeres.VStartDepth)
            {
                // Moves start to the first depth not shallower than VStartDepth, and end to the
                // last depth not deeper than VEndDepth.
                for (start = 0; start < DeepCount() && DepthByIndex(start) < Analysizeres.VStartDepth; start++) { }
                for (end = DeepCount() - 1; end > 0 && DepthByIndex(end) > Analysizeres.VEndDepth; end--) { }
            }
            int first = FirstValidRow(start, end);
            int last = end;
            float[] m = new float[4];
            float[] m0 = new float[4];
            // Walks last back to the deepest valid depth. It leaves m holding that depth's wall
            // distances.
            while (last > first && !GetHoleLineM(last, m))
            {
                last--;
            }
            // Depth is multiplied by 1000, so the span is in mm. For example, a 5 mm offset over
            // 10 m (10000 mm) gives 0.05 %.
            float span = (DepthByIndex(last) - DepthByIndex(first)) * 1000;
            if (first < 0 || span <= 0 || !GetHoleLineM(first, m0))
            {
                return 0;
            }
            double offset = CAlgorithm.CalcEccentricity(m[0], m[1], m[2], m[3], m0[0], m0[1], m0[2], m0[3],
                Analysizeres.nTestShape, App.DisplaySetting.ShowProfileNumI);
            return offset / span * 100;
        }

        private int FirstValidRow(int start, int end)
        {
            float[] m = new float[4];
            for (int i = start; i <= end; i++)
            {
                if (GetHoleLineM(i, m))
                {
                    return i;
                }
            }
            // -1 when no depth in the range is valid. Callers treat this as having no reference.
            return -1;
        }

        /// <summary>
        /// 四个剖面在index处的孔壁距离；没有这一深度的剖面取0，有一个剖面无效则整个深度无效
        /// </summary>
        private bool GetHoleLineM(int index, float[] m)
        {
            bool bHave = false;
            for (int i = 0; i < (int)ConstFactor.Profile_count; i++)
            {
                // Each slot starts at 0, so a profile lacking this depth adds nothing. At least
                // one profile must contribute for the depth to count.
                m[i] = 0;
                ProfileDataCollections pdc = ExperimentData[i];
                if (pdc == null || index < 0 || index >= pdc.HoleLineLst.Count)
                {
                    continue;
                }
                if (!pdc.HoleLineLst[index].IsVaild)
                {
                    return false;
                }
                m[i] = pdc.HoleLineLst[index].HoleLineM;
                bHave = true;
            }
            return bHave;
        }
        #endregion

        #region 声速、时间、数字波
        /// <summary>
        /// 调整声速：两种声速不同时临界深度以上为空气声速、以下为泥浆声速，否则全部为空气声速
        /// （两个区都按当前的临界深度和声速重算，变的可以只是临界深度或“声速相同”）
        /// </summary>
        public void AdjustSpeed(float airSpeed, bool bAirChange, float mudSpeed, bool bMudChange)
        {
            if (!IsOpenFile)
            {
                return;
            }
            // When the speeds are the same, the split point is past the last depth, so the air
            // speed covers every depth.
            bool bSplit = !Analysizeres.IsVelociySame;
            for (int i = 0; i < (int)ConstFactor.Profile_count; i++)
            {
                ProfileDataCollections pdc = GetProfileDataByIndex(i);
                if (pdc == null || pdc.DeepCount == 0)
                {
                    continue;
                }
                int last = pdc.DeepCount - 1;
                int critical = last + 1;
                if (bSplit)
                {
                    // critical becomes the first index deeper than CriticalDepth. For example,
                    // depths 0, 0.5, 1.0, 1.5 with a critical depth of 1.0 give 3: air on 0–2, mud
                    // on 3.
                    for (critical = 0; critical <= last && pdc.DataElementLst[critical].DeepValue <= Analysizeres.CriticalDepth; critical++) { }
                }
                pdc.AdjustMudSpeed(airSpeed, ShiftStep, Machinepara.Interval, 0, critical - 1);
                if (bSplit)
                {
                    pdc.AdjustMudSpeed(mudSpeed, ShiftStep, Machinepara.Interval, critical, last);
                }
            }
            // Based on the air speed only, and never more than the recorded samples.
            VaildSampleLen = Math.Min(IdealSampleLen(airSpeed), Machinepara.SampleLen);
            UpdateCrossSectionInfo(true);
        }

        /// <summary>
        /// 某深度的声速与空气声速之比（泥浆区且两种声速不同时为泥浆声速/空气声速，否则为1）
        /// </summary>
        public float getSpeedRadiobyDeep(float depth)
        {
            // Returns 1 when either speed is zero, which also avoids dividing by zero.
            if (Analysizeres.IsVelociySame || depth <= Analysizeres.CriticalDepth
                || Analysizeres.AirVelocity == 0 || Analysizeres.MudVelocity == 0)
            {
                return 1f;
            }
            // For example, mud 1200 and air 300 give 4.
            return Analysizeres.MudVelocity / Analysizeres.AirVelocity;
        }

        /// <summary>
        /// 在声速f下到达最大半径（App.DisplaySetting.MaxRadiu）所需的采样点数
        /// </summary>
        public int IdealSampleLen(float f)
        {
            if (Machinepara.Interval == 0 || f == 0)
            {
                return Machinepara.SampleLen;
            }
            // The + 0.5 rounds the sample count to the nearest whole number. A zero interval or
            // speed falls back to the full trace.
            return (int)(CAlgorithm.CalcVaildSampleTime(App.DisplaySetting.MaxRadiu, f) / Machinepara.Interval + 0.5);
        }

        /// <summary>
        /// 剖面的最大延时（采样点数）
        /// </summary>
        public int GetMaxDelayTimeLength(int profile)
        {
            ProfileDataCollections pdc = GetProfileDataByIndex(profile);
            if (pdc == null || pdc.DeepCount == 0 || Machinepara.Interval == 0)
            {
                return 0;
            }
            return pdc.GetMaxDelayTimeLength(Machinepara.Interval);
        }

        public int GetMaxRadiusByProfileNum(int profile)
        {
            ProfileDataCollections pdc = GetProfileDataByIndex(profile);
            // Rounded up to whole units. Null means no file is open.
            return pdc == null ? 0 : (int)Math.Ceiling(pdc.MaxRadius);
        }

        public float GetRealTimeMaxRadius()
        {
            float max = 0;
            // Covers only the first ProfileCount profiles.
            for (int i = 0; i < ProfileCount; i++)
            {
                max = Math.Max(max, GetMaxRadiusByProfileNum(i));
            }
            return max;
        }

        /// <summary>
        /// 所有剖面的最大延时（µs）
        /// </summary>
        public float GetMaxDelay()
        {
            float max = 0;
            for (int i = 0; i < ProfileCount; i++)
            {
                ProfileDataCollections pdc = GetProfileDataByIndex(i);
                if (pdc == null)
                {
                    continue;
                }
                foreach (DataElement ele in pdc.DataElementLst)
                {
                    max = Math.Max(max, ele.DelayTime);
                }
            }
            return max;
        }

        public void HandleDigitalWave(float interval, bool isLowFilter, int lowFilterHz, bool isHighFilter, int highFilterHz, bool isExpAmplify, int expStartT, int expValue)
        {
            if (!IsOpenFile)
            {
                return;
            }
            // Runs on every profile in the list, not only the first ProfileCount.
            foreach (ProfileDataCollections pdc in ExperimentData.ProfileDataLst)
            {
                pdc.HandleDigitalWave(interval, isLowFilter, lowFilterHz, isHighFilter, highFilterHz, isExpAmplify, expStartT, expValue);
            }
        }

        /// <summary>
        /// 时间校正：bIncrement为false时t为新的校正总量，移动t与App.WaveHandleHelper.AmendTime之差；
        /// 为true时直接移动t。只处理profiles中选中的剖面
        /// </summary>
        public void timeAmend(float t, bool bIncrement, bool[] profiles)
        {
            float interval = Machinepara.Interval;
            if (!IsOpenFile || interval == 0 || profiles == null)
            {
                return;
            }
            float shift = bIncrement ? t : t - App.WaveHandleHelper.AmendTime;
            // For example, AmendTime 2, t 5 and interval 0.5 give a shift of 3, which is 6
            // samples. A shift under half an interval does nothing.
            int moveCount = (int)Math.Round(shift / interval);
            if (moveCount == 0)
            {
                return;
            }
            for (int i = 0; i < profiles.Length && i < (int)ConstFactor.Profile_count; i++)
            {
                ProfileDataCollections pdc = GetProfileDataByIndex(i);
                if (!profiles[i] || pdc == null)
                {
                    continue;
                }
                // AmendTime is not updated here. The caller keeps the running total that the
                // non-increment form subtracts.
                pdc.timeAmend(moveCount, interval);
                for (int j = 0; j < pdc.DeepCount; j++)
                {
                    // The hole lines are rebuilt after the shift, because the wall distances
                    // depend on where the samples now sit.
                    pdc.UpdateHoleLineInfo(j, interval, true, false);
                }
            }
            // Refreshes the diameters, eccentricity and stored results to match the moved hole
            // lines.
            UpdateCrossSectionInfo(true);
        }
        #endregion
    }
}
