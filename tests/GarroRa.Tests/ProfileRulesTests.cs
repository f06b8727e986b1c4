/*
 * Exercises the per-profile rules of ExperimentalData and ProfileDataCollections on small
 * hand-built profiles. The rules covered are channel routing, gap filling, sorting, tilt
 * correction, depth shifting, head, tail and empty-depth deletion, cropping for save, pair
 * merging, statistics and amplitude normalisation. Depth builds one record, either with four fixed
 * samples or as a gap with no samples that is not valid. Profile builds DataElementLst and
 * HoleLineLst entries that line up by index. Each test builds its own data, so none depends on
 * another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace GarroRa.Tests
{
    /// <summary>
    /// The per-profile rules that opening a file and the correction jobs run. Records are built with
    /// the parameterless DataElement.
    /// </summary>
    public class ProfileRulesTests
    {
        /// <summary>
        /// With withSamples false the record looks like a gap: pDatas is null and IsVaild is false,
        /// which is the shape the empty-depth rules look for.
        /// </summary>
        static DataElement Depth(int number, float deep, bool withSamples = true, byte chnn = 0)
        {
            return new DataElement
            {
                ChnnNum = chnn, Number = number, DeepValue = deep, IsVaild = withSamples,
                pDatas = withSamples ? new short[] { 2048, 2100, 1990, 2048 } : null
            };
        }

        /// <summary>
        /// Keeps the two lists the same length and aligned: entry i of each has number i and depth
        /// depths[i], and every hole line is valid with diameter 100.
        /// </summary>
        static ProfileDataCollections Profile(params float[] depths)
        {
            ProfileDataCollections pdc = new ProfileDataCollections();
            for (int i = 0; i < depths.Length; i++)
            {
                pdc.DataElementLst.Add(Depth(i, depths[i]));
                pdc.HoleLineLst.Add(new HoleLineData { Num = i, DeepValue = depths[i], IsVaild = true, HoleLineM = 100 });
            }
            return pdc;
        }

        static int[] Numbers(List<DataElement> lst)
        {
            return lst.Select(x => x.Number).ToArray();
        }

        [Fact]
        public void ExperimentalData_RoutesRecordsToTheirChannel()
        {
            ExperimentalData data = new ExperimentalData();
            data.Initialized(3, 100, 4, 4, 1f, 10f, false);
            // Channel 7 is bound to profile 0 before any record arrives, so its records must land
            // there.
            data[0].Chnnnum = 7;

            // Records arrive from channel 7, then 3, then 7 again; the second channel 7 record
            // must join the first rather than open another profile.
            data.AddDataElelment(Depth(0, 0f, true, 7));
            data.AddDataElelment(Depth(0, 0f, true, 3));
            data.AddDataElelment(Depth(1, 0.05f, true, 7));

            // Channel 7 is bound to profile 0; channel 3 takes the first unbound profile, 1.
            Assert.Equal(2, data[0].DeepCount);
            // Channel 3 has no bound profile, so it claims profile 1, the first one without a
            // channel.
            Assert.Equal(3, data[1].Chnnnum);
            Assert.Equal(1, data[1].DeepCount);
            Assert.Equal(new[] { 0, 1 }, Numbers(data[0].DataElementLst));
        }

        [Fact]
        public void ExperimentalData_FillsGapsAtTailHeadAndMiddle()
        {
            ExperimentalData down = new ExperimentalData();
            down.Initialized(0, 100, 1, 4, 1f, 10f, false);

            // Tail: the gap before the newest element, heights number × step.
            List<DataElement> tail = new List<DataElement> { Depth(4, 0.2f), Depth(7, 0.35f) };
            // Elements 4 and 7 in mode 2 gain records 5 and 6 in between; with a step of 50 each
            // number is worth 0.05, so record 5 sits at 5 × 0.05 = 0.25, carries no samples and is
            // not valid.
            down.MakeDataEleSeries(tail, 50f, 2);
            Assert.Equal(new[] { 4, 5, 6, 7 }, Numbers(tail));
            Assert.Equal(0.25f, tail[1].DeepValue, 4);
            Assert.False(tail[1].IsVaild);
            Assert.Null(tail[2].pDatas);

            // Head of a descending list: padded after its last element down to 0.
            List<DataElement> descending = new List<DataElement> { Depth(5, 0.25f), Depth(4, 0.2f), Depth(3, 0.15f) };
            // Mode 0 on a descending list appends numbers 2, 1 and 0 after the last element, so
            // the list reaches depth 0.
            down.MakeDataEleSeries(descending, 50f, 0);
            Assert.Equal(new[] { 5, 4, 3, 2, 1, 0 }, Numbers(descending));

            // Middle, then the head of the ascending list.
            List<DataElement> middle = new List<DataElement> { Depth(1, 0.05f), Depth(4, 0.2f), Depth(5, 0.25f), Depth(9, 0.45f) };
            // Mode 1 fills the gaps 2–3 and 6–8 between elements and adds 0 before number 1;
            // number 8 gets 8 × 0.05 = 0.4.
            down.MakeDataEleSeries(middle, 50f, 1);
            Assert.Equal(Enumerable.Range(0, 10).ToArray(), Numbers(middle));
            Assert.Equal(0.4f, middle[8].DeepValue, 4);

            // Collecting upward, heights are measured back from the start height.
            ExperimentalData up = new ExperimentalData();
            up.Initialized(0, 100, 1, 4, 1f, 10.02f, true);
            List<DataElement> upward = new List<DataElement> { Depth(198, 9.92f), Depth(200, 10.02f) };
            // Counted back from the start height, number 199 gets 10.02 − 0.05 = 9.97 instead of
            // 199 × 0.05.
            up.MakeDataEleSeries(upward, 50f, 2);
            Assert.Equal(new[] { 198, 199, 200 }, Numbers(upward));
            Assert.Equal(10.02f - 0.05f * (200 - 199), upward[1].DeepValue, 4);
        }

        [Fact]
        public void Sort_OrdersByDepthBothWays()
        {
            ProfileDataCollections pdc = Profile(5f, 9f, 6f, 3f, 0f);

            // HoleLineLst is reordered along with DataElementLst, so entries at the same index
            // stay paired in both directions.
            pdc.Sort(true);
            Assert.Equal(new[] { 0f, 3f, 5f, 6f, 9f }, pdc.DataElementLst.Select(x => x.DeepValue).ToArray());
            pdc.Sort(false);
            Assert.Equal(new[] { 9f, 6f, 5f, 3f, 0f }, pdc.DataElementLst.Select(x => x.DeepValue).ToArray());
            Assert.Equal(new[] { 9f, 6f, 5f, 3f, 0f }, pdc.HoleLineLst.Select(x => x.DeepValue).ToArray());
        }

        [Fact]
        public void Guanxie_TiltsTheSectionAndShiftsTheTail()
        {
            ProfileDataCollections pdc = Profile(0f, 1f, 2f, 3f, 4f, 5f);
            float[] m = { 100, 110, 120, 130, 125, 125 };
            for (int i = 0; i < m.Length; i++)
            {
                pdc.HoleLineLst[i].HoleLineM = m[i];
            }

            // Depths before 1 stay as they are. Between depths 1 and 3 each row gains rate ×
            // (depth − 1), e.g. depth 2 gives 120 + 10 = 130. From depth 3 on, a fixed 20 is
            // added, so 125 becomes 145.
            pdc.Guanxie(1, 3);

            // rate (130 - 110) / 2 = 10 per metre from depth 1; from depth 3 on the shift is 20.
            Assert.Equal(new[] { 100f, 110f, 130f, 150f, 145f, 145f }, pdc.HoleLineLst.Select(x => x.HoleLineM).ToArray());
        }

        [Fact]
        public void AddValue_ShiftsDepthsAndRenumbers()
        {
            ProfileDataCollections down = Profile(0.1f, 0.2f, 0.3f);
            // Depth 0.1 shifted by 0.5 becomes 0.6, and the number is recomputed as depth / step,
            // 0.6 / 0.1 = 6, in both lists.
            down.AddValue(0.5f, 0.1f, 10f, false);
            Assert.Equal(new[] { 6, 7, 8 }, Numbers(down.DataElementLst));
            Assert.Equal(0.6f, down.HoleLineLst[0].DeepValue, 4);
            Assert.Equal(8, down.HoleLineLst[2].Num);

            ProfileDataCollections clamp = Profile(0.1f, 0.2f);
            // A shift that would go below zero is clamped: 0.1 − 0.15 = −0.05 is stored as 0.
            clamp.AddValue(-0.15f, 0.1f, 10f, false);
            Assert.Equal(0f, clamp.DataElementLst[0].DeepValue);

            ProfileDataCollections up = Profile(9.8f, 9.9f);
            // Upward, 9.8 + 0.1 = 9.9 and 9.9 + 0.1 = 10.0 become numbers 99 and 100.
            up.AddValue(0.1f, 0.1f, 10f, true);
            Assert.Equal(new[] { 99, 100 }, Numbers(up.DataElementLst));
        }

        [Fact]
        public void DeleteHeadOrTail_RemovesFromBothLists()
        {
            ProfileDataCollections pdc = Profile(0f, 1f, 2f, 3f, 4f);
            // Deleting two from the head drops depths 0 and 1 from both lists; the overload
            // without a count then drops one entry from the tail, here depth 4.
            pdc.DeleteHeadOrTail(2, true);
            Assert.Equal(2f, pdc.DataElementLst[0].DeepValue);
            Assert.Equal(2f, pdc.HoleLineLst[0].DeepValue);
            pdc.DeleteHeadOrTail(false);
            Assert.Equal(2, pdc.DataElementLst.Count);
            Assert.Equal(3f, pdc.HoleLineLst.Last().DeepValue);
            // Asking for 3 entries when only 2 remain throws instead of emptying the lists.
            Assert.Throws<InvalidOperationException>(() => pdc.DeleteHeadOrTail(3, true));
        }

        [Fact]
        public void DeleteEmptyDeep_HeadTailOrAll()
        {
            // Depths 0, 2 and 5 are emptied in both lists, so the head, the middle and the tail
            // each hold an empty depth.
            Func<ProfileDataCollections> make = () =>
            {
                ProfileDataCollections p = Profile(0f, 1f, 2f, 3f, 4f, 5f);
                foreach (int i in new[] { 0, 2, 5 })
                {
                    p.DataElementLst[i] = Depth(i, i, false);
                    p.HoleLineLst[i].IsVaild = false;
                }
                return p;
            };
            ProfileDataCollections head = make();
            // Mode 0 strips empty depths only from the head and stops at depth 1; mode 1 strips
            // only from the tail, and mode 2 strips every empty depth. In each mode HoleLineLst
            // loses the same entries.
            head.DeleteEmptyDeep(0);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Numbers(head.DataElementLst));
            Assert.Equal(5, head.HoleLineLst.Count);

            ProfileDataCollections tail = make();
            tail.DeleteEmptyDeep(1);
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, Numbers(tail.DataElementLst));
            Assert.Equal(5, tail.HoleLineLst.Count);

            ProfileDataCollections all = make();
            all.DeleteEmptyDeep(2);
            Assert.Equal(new[] { 1, 3, 4 }, Numbers(all.DataElementLst));
            Assert.Equal(3, all.HoleLineLst.Count);
        }

        [Fact]
        public void TestListNullCount_ListsOfDifferentLength()
        {
            ProfileDataCollections pdc = Profile(0f, 1f, 2f);
            pdc.HoleLineLst.RemoveAt(2);
            // Lists of different length make the check true while the hole lines are valid; once
            // every line is invalid it returns false, even though the lengths still differ.
            Assert.True(pdc.TestListNullCount());

            foreach (HoleLineData line in pdc.HoleLineLst)
            {
                line.IsVaild = false;
            }
            Assert.False(pdc.TestListNullCount());
        }

        [Fact]
        public void HandleIncetertionForSave_KeepsTheCropFromDepthZero()
        {
            // Six depths 0.05 apart are cropped to indexes 2..4. The three kept records are
            // renumbered 0..2 and re-based to start at depth 0, and HeadIndex and TailIndex move
            // to match.
            ProfileDataCollections pdc = Profile(0f, 0.05f, 0.1f, 0.15f, 0.2f, 0.25f);
            pdc.HeadIndex = 2;
            pdc.TailIndex = 4;

            pdc.HandleIncetertionForSave();

            Assert.Equal(new[] { 0, 1, 2 }, Numbers(pdc.DataElementLst));
            Assert.Equal(new[] { 0f, 0.05f, 0.1f }, pdc.DataElementLst.Select(x => (float)Math.Round(x.DeepValue, 4)).ToArray());
            Assert.Equal(0.1f, pdc.HoleLineLst[2].DeepValue, 4);
            Assert.Equal(2, pdc.HoleLineLst[2].Num);
            Assert.Equal(0, pdc.HeadIndex);
            Assert.Equal(2, pdc.TailIndex);
        }

        [Fact]
        public void MergeReferenceProfile_LargerMagnitudeWinsInBothOfAPair()
        {
            ExperimentalData data = new ExperimentalData();
            data.Initialized(1, 100, 4, 2, 1f, 10f, false);
            // Profiles 0 and 2 form a pair, as do 1 and 3. Sample by sample, the value with the
            // larger magnitude is written into both: −300 beats 200 and −9 beats 5, while 3 beats
            // 1 and 4 beats 2.
            short[][] samples = { new short[] { -300, 5 }, new short[] { 1, 2 }, new short[] { 200, -9 }, new short[] { 3, 4 } };
            for (int i = 0; i < 4; i++)
            {
                DataElement ele = Depth(0, 0f);
                ele.pDatas = samples[i];
                data[i].DataElementLst.Add(ele);
            }

            data.MergeReferenceProfile();

            Assert.Equal(new short[] { -300, -9 }, data[0].DataElementLst[0].pDatas);
            Assert.Equal(new short[] { -300, -9 }, data[2].DataElementLst[0].pDatas);
            Assert.Equal(new short[] { 3, 4 }, data[1].DataElementLst[0].pDatas);
            Assert.Equal(new short[] { 3, 4 }, data[3].DataElementLst[0].pDatas);
        }

        [Fact]
        public void CalcAnalysisData_DeviationIsOverTheCroppedDepths()
        {
            ProfileDataCollections pdc = Profile(0f, 1f, 2f, 3f);
            float[] diameters = { 100, 200, 300, 900 };
            for (int i = 0; i < 4; i++)
            {
                pdc.HoleLineLst[i].HoleLineM = diameters[i];
            }
            pdc.HeadIndex = 0;
            pdc.TailIndex = 2;

            // With the crop set to 0..2, the 900 at depth 3 is left out; the mean of 200 is
            // reported as 0.2 in AvgValue, while DevValue stays at 100.
            pdc.CalcAnalysisData(false);

            // Depths 0..2: mean 200, sample deviation sqrt((100² + 0 + 100²) / 2) = 100.
            Assert.Equal(0.2f, pdc.VoiceAD[1].AvgValue, 4);
            Assert.Equal(100f, pdc.VoiceAD[1].DevValue, 3);
        }

        [Fact]
        public void sProcAmpNorm_ASilentTraceLeavesTheLaterTracesNormalized()
        {
            ProfileDataCollections pdc = Profile(0f, 1f);
            pdc.DataElementLst[0].pDataOrg = new short[4];
            pdc.DataElementLst[0].pDatasNoise = new float[4];
            pdc.DataElementLst[1].pDataOrg = new short[4];
            pdc.DataElementLst[1].pDatasNoise = new float[] { 0, 10, -20, 5 };

            // Trace 0 is all zeros and stays all zeros. Trace 1 is still scaled after it: its peak
            // magnitude of 20 maps to −2047, a factor of 102.35, so 10 becomes 1023.5 and 5
            // becomes 511.75.
            pdc.sProcAmpNorm();

            Assert.Equal(new float[4], pdc.DataElementLst[0].pDatasNoise);
            Assert.Equal(new[] { 0f, 1023.5f, -2047f, 511.75f }, pdc.DataElementLst[1].pDatasNoise);
        }
    }
}
