/*
 * Each test either writes a block with its writer or lays out the raw bytes by hand, then reads
 * the block back with the matching reader and checks its fields. The tests also pin down each
 * block's size: 5 bytes plus 18 per channel for the channel table, 418 for project info, 112 for
 * the upload block, 46 per analysed profile, 200 for the experiment base and a 33-byte depth
 * record header. Every test works on its own buffers, so none depends on another.
 */
using System;
using System.Text;
using Xunit;

namespace GarroRa.Tests
{
    /// <summary>
    /// The blocks of a data file read back what their writers wrote, placed as myAppFile places them.
    /// AnalisizeResult can't be run here: its reader and writer both reach App.DisplaySetting.
    /// </summary>
    public class FileBlocksTests
    {
        [Fact]
        public void ChannelTable_SlotsReadBackThroughChannelPara()
        {
            ChannelParameters table = new ChannelParameters();
            table.ChnnParaLst.Add(new ChannelPara { ChnnNum = 2, ChnnStatus = 1, CenterDistance = 1250, GainAmplitude = 7, DelayTime = 12.5f, TimeZero = 0.25f });
            table.ChnnParaLst.Add(new ChannelPara { ChnnNum = 0, CenterDistance = 900 });
            // The header is one count byte followed by a 4-byte slot size, then 18 bytes per
            // channel, so two channels take 41 bytes.
            byte[] bytes = new byte[5 + 2 * 18];

            // GetBytes returns the number of bytes it wrote, which here is the whole buffer.
            Assert.Equal(bytes.Length, table.GetBytes(ref bytes));

            int count = bytes[0];
            int slot = BitConverter.ToInt32(bytes, 1);
            Assert.Equal(2, count);
            Assert.Equal(18, slot);
            // One 18-byte buffer is reused for both slots, which start at offset 5 and at 5 + 18 =
            // 23.
            byte[] second = new byte[slot];
            Buffer.BlockCopy(bytes, 5, second, 0, slot);
            ChannelPara first = new ChannelPara(second);
            Assert.Equal(2, first.ChnnNum);
            Assert.Equal(1, first.ChnnStatus);
            Assert.Equal(1250, first.CenterDistance);
            Assert.Equal(7, first.GainAmplitude);
            Assert.Equal(12.5f, first.DelayTime);
            Assert.Equal(0.25f, first.TimeZero);
            Buffer.BlockCopy(bytes, 5 + slot, second, 0, slot);
            Assert.Equal(900, new ChannelPara(second).CenterDistance);
        }

        [Fact]
        public void ProjectInfo_RoundTripKeepsChineseText()
        {
            ProjectInfoParameter info = new ProjectInfoParameter
            {
                ProName = "桥梁工程", Holenum = "3#-12", DetectUnit = "检测中心", ConstructUnit = "一公司",
                DetectPerson = "张三", DetectDate = "2021-05-06", DetectTime = "10:11:12"
            };
            // The writer has to report exactly 418 bytes for the reader to line up with it.
            byte[] bytes = new byte[418];
            Assert.Equal(418, info.GetBytes(ref bytes));

            ProjectInfoParameter back = new ProjectInfoParameter();
            back.Initialized(bytes);
            Assert.Equal("桥梁工程", back.ProName);
            Assert.Equal("3#-12", back.Holenum);
            Assert.Equal("检测中心", back.DetectUnit);
            Assert.Equal("一公司", back.ConstructUnit);
            Assert.Equal("张三", back.DetectPerson);
            Assert.Equal("2021-05-06", back.DetectDate);
            Assert.Equal("10:11:12", back.DetectTime);
        }

        [Fact]
        public void ProjectInfo_TextLongerThanItsFieldStaysInIt()
        {
            // Of the 45 characters, the reader gives back the first 40, and Holenum, the next
            // field, still reads "3#".
            string name = new string('桥', 45);
            ProjectInfoParameter info = new ProjectInfoParameter { ProName = name, Holenum = "3#" };
            byte[] bytes = new byte[418];
            info.GetBytes(ref bytes);

            ProjectInfoParameter back = new ProjectInfoParameter();
            back.Initialized(bytes);
            Assert.Equal(name.Substring(0, 40), back.ProName);
            Assert.Equal("3#", back.Holenum);
        }

        [Fact]
        public void UpLoadParaAndAnalysizedProfile_ReadTheirBlocks()

        {
            // The layout is two floats at 0 and 4, text at 8, 48 and 88 (fields of 40, 40 and 20
            // bytes), and an Int32 port at 108, which makes 108 + 4 = 112 bytes.
            byte[] upload = new byte[112];
            BitConverter.GetBytes(116.5f).CopyTo(upload, 0);
            BitConverter.GetBytes(39.25f).CopyTo(upload, 4);
            // The rest of each text field stays zero, and the reader must return the text without
            // those zero bytes.
            Encoding.UTF8.GetBytes("M-01").CopyTo(upload, 8);
            Encoding.UTF8.GetBytes("SN77").CopyTo(upload, 48);
            Encoding.UTF8.GetBytes("host").CopyTo(upload, 88);
            BitConverter.GetBytes(8080).CopyTo(upload, 108);
            UpLoadPara para = new UpLoadPara();
            para.Initialized(upload);
            Assert.Equal(116.5f, para.Longitude);
            Assert.Equal(39.25f, para.Latitude);
            Assert.Equal("M-01", para.MachineNum);
            Assert.Equal("SN77", para.SerialNum);
            Assert.Equal("host", para.IP);
            Assert.Equal(8080, para.PortNum);

            byte[] slot = new byte[46];
            // Writing at offset 0 fills the whole 46-byte slot, and the channel number given to
            // the constructor comes back as 3.
            Assert.Equal(46, new AnalysizedProfile(3).GetBytes(ref slot, 0));
            AnalysizedProfile back = new AnalysizedProfile();
            back.Initialized(slot);
            Assert.Equal(3, back.ChnnNum);
        }

        [Fact]
        public void ExperimentBaseParameter_RoundTripKeepsEveryField()
        {
            ExperimentBaseParameter para = new ExperimentBaseParameter
            {
                Holedeep = 35.5f, HoleDiameter = 1500, OriginDeep = 33.2f, Elevation = 12f, PipeNum = 4,
                Distance = 50f, DeviateAngle = 45, CollectMode = 1, IsFilter = 1, RecoupSlop = 0.5f,
                EnhanceWave = 1, AdjustFormat = 2, AmplitudePara = 1.5f, Variance = 0.75f,
                BasicFrequecy = 45000f, BeginPos = 17, FirWaveFormat = 3, TestStandard = "JGJ/T 123",
                CollectDirect = 1, IsAdjustCompass = 1, CompassBaseAzimuth = 270.5f
            };
            byte[] shortBuffer = new byte[130];
            // A 130-byte buffer is too small, so GetBytes reports 0 bytes written; the 200-byte
            // buffer gets all 200.
            Assert.Equal(0, para.GetBytes(ref shortBuffer));
            byte[] bytes = new byte[200];
            Assert.Equal(200, para.GetBytes(ref bytes));

            ExperimentBaseParameter back = new ExperimentBaseParameter();
            // The second argument is the file version; version 3 reads every field, including the
            // direction and compass fields.
            back.Initialized(bytes, 3);
            Assert.Equal(35.5f, back.Holedeep);
            Assert.Equal(1500, back.HoleDiameter);
            Assert.Equal(33.2f, back.OriginDeep);
            Assert.Equal(12f, back.Elevation);
            Assert.Equal(4, back.PipeNum);
            Assert.Equal(50f, back.Distance);
            Assert.Equal(45, back.DeviateAngle);
            Assert.Equal(1, back.CollectMode);
            Assert.Equal(1, back.IsFilter);
            Assert.Equal(0.5f, back.RecoupSlop);
            Assert.Equal(1, back.EnhanceWave);
            Assert.Equal(2, back.AdjustFormat);
            Assert.Equal(1.5f, back.AmplitudePara);
            Assert.Equal(0.75f, back.Variance);
            Assert.Equal(45000f, back.BasicFrequecy);
            Assert.Equal(17, back.BeginPos);
            Assert.Equal(3, back.FirWaveFormat);
            Assert.Equal("JGJ/T 123", back.TestStandard);
            Assert.Equal(1, back.CollectDirect);
            Assert.Equal(1, back.IsAdjustCompass);
            Assert.Equal(270.5f, back.CompassBaseAzimuth);

            // A file of version 1 or 2 has no direction or compass fields.
            ExperimentBaseParameter old = new ExperimentBaseParameter();
            // Version 1 reads the same bytes and still gets DeviateAngle 45, but CollectDirect
            // stays 0 instead of 1.
            old.Initialized(bytes, 1);
            Assert.Equal(45, old.DeviateAngle);
            Assert.Equal(0, old.CollectDirect);
        }

        [Fact]
        public void DepthRecord_IsReadWithItsOwnFilesInterval()
        {
            // A version-1 record: first arrival 4 µs, samples stored minus 2048, the echo's peak at
            // sample 10. Each batch file reads its records with its own machine block's interval.
            byte[] record = new byte[33 + 16 * 2];
            // The header is 33 bytes, with the first arrival as a float at offset 5; the 16
            // samples follow, making 65 bytes.
            Buffer.BlockCopy(BitConverter.GetBytes(4f), 0, record, 5, 4);
            short[] samples = new short[16];
            // The peak of 1000 sits at sample 10, between 500 and 200.
            samples[9] = 500;
            samples[10] = 1000;
            samples[11] = 200;
            Buffer.BlockCopy(samples, 0, record, 33, samples.Length * 2);

            foreach (float interval in new[] { 1f, 0.5f })
            {
                ExperimentalData data = new ExperimentalData();
                data.Initialized(1, record.Length, 1, 16, interval, 0f, false);
                data.AddDataElelment(record, 50f, 1);
                // The value read is the peak index times the interval given to Initialized: 10 × 1
                // = 10 and 10 × 0.5 = 5.
                Assert.Equal(10 * interval, data[0].DataElementLst[0].VoiceA);
            }
        }
    }
}
