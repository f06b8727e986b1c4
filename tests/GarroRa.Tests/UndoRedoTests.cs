/*
 * Exercises the undo stack in UndoOrRedo on real model objects. Entries pushed between
 * UndoBeginOrEndPush(true) and (false) form one step that a single Undo or Redo applies together,
 * while each push outside such a pair is its own step. The tests change the objects after pushing
 * and check that Undo restores the pushed values, Redo brings back the changed ones, Undo(false)
 * leaves nothing to redo, DelOneStepUndo discards the newest step, and the stack holds at most
 * undoOrRedoStep steps.
 */
using System.Linq;
using Xunit;

namespace GarroRa.Tests
{
    /// <summary>
    /// Undo and redo of the steps the correction jobs push: property values and profile snapshots
    /// between UndoBeginOrEndPush(true) and (false).
    /// </summary>
    public class UndoRedoTests
    {
        static ProfileDataCollections Profile(int count)
        {
            ProfileDataCollections pdc = new ProfileDataCollections();
            for (int i = 0; i < count; i++)
            {
                pdc.DataElementLst.Add(new DataElement { Number = i, DeepValue = i * 0.05f, IsVaild = true, pDatas = new short[] { 2048, (short)(2000 + i) } });
                pdc.HoleLineLst.Add(new HoleLineData { Num = i, DeepValue = i * 0.05f, IsVaild = true, HoleLineM = 100 + i });
            }
            return pdc;
        }

        [Fact]
        public void UndoThenRedo_PropertiesOfOneStep()
        {
            UndoOrRedo undo = new UndoOrRedo();
            ExperimentBaseParameter para = new ExperimentBaseParameter { OriginDeep = 30f, Distance = 50f };
            DataElement ele = new DataElement { TestTimeSpan = 12 };
            // All three pushes share one begin/end pair, so the single Undo below must restore
            // both objects at once.
            undo.UndoBeginOrEndPush(true);
            undo.UndoPushType(UndoOrRedoType.PropertyValue, para, para.OriginDeep, para.OriginDeep.GetType(), "OriginDeep");
            undo.UndoPushType(UndoOrRedoType.PropertyValue, para, para.Distance, para.Distance.GetType(), "Distance");
            undo.UndoPushType(UndoOrRedoType.PropertyValue, ele, ele.TestTimeSpan, ele.TestTimeSpan.GetType(), "TestTimeSpan");
            undo.UndoBeginOrEndPush(false);
            para.OriginDeep = 28f;
            para.Distance = 25f;
            ele.TestTimeSpan = 40;

            Assert.True(undo.Undo());
            Assert.Equal(30f, para.OriginDeep);
            Assert.Equal(50f, para.Distance);
            Assert.Equal((ushort)12, ele.TestTimeSpan);
            // Only one step exists, so undoing it empties the undo side and leaves it for redo.
            Assert.False(undo.CanUndo());
            Assert.True(undo.CanRedo());

            Assert.True(undo.Redo());
            Assert.Equal(28f, para.OriginDeep);
            Assert.Equal(25f, para.Distance);
            Assert.Equal((ushort)40, ele.TestTimeSpan);
            Assert.True(undo.CanUndo());
            Assert.False(undo.CanRedo());

            // Undoing again after Redo shows that Redo put the step back on the undo side.
            Assert.True(undo.Undo());
            Assert.Equal(30f, para.OriginDeep);
        }

        [Fact]
        public void UndoThenRedo_ProfileSnapshot()
        {
            UndoOrRedo undo = new UndoOrRedo();
            ProfileDataCollections pdc = Profile(5);
            undo.UndoBeginOrEndPush(true);
            undo.UndoPushType(UndoOrRedoType.ProfileData, pdc);
            undo.UndoBeginOrEndPush(false);
            // Deleting two from the head leaves entries 2, 3 and 4, so the write below hits the
            // array first filled with 2002. The Undo asserts show the snapshot kept its own copy
            // of that array.
            pdc.DeleteHeadOrTail(2, true);
            pdc.DataElementLst[0].pDatas[1] = 7;

            Assert.True(undo.Undo());
            Assert.Equal(5, pdc.DeepCount);
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, pdc.DataElementLst.Select(x => x.Number).ToArray());
            Assert.Equal(2002, pdc.DataElementLst[2].pDatas[1]);
            Assert.Equal(104f, pdc.HoleLineLst[4].HoleLineM);

            Assert.True(undo.Redo());
            // Redo brings back the trimmed state with the edited value.
            Assert.Equal(3, pdc.DeepCount);
            Assert.Equal(7, pdc.DataElementLst[0].pDatas[1]);
            Assert.Equal(2, pdc.HoleLineLst[0].Num);
        }

        [Fact]
        public void UndoWithoutRedo_DropsTheStep()
        {
            UndoOrRedo undo = new UndoOrRedo();
            AnalisizeResult result = new AnalisizeResult { TestLength = 20f };
            undo.UndoBeginOrEndPush(true);
            undo.UndoPushType(UndoOrRedoType.PropertyValue, result, result.TestLength, result.TestLength.GetType(), "TestLength");
            undo.UndoBeginOrEndPush(false);
            result.TestLength = 18f;

            // Undo(false) restores the value but keeps no redo entry.
            Assert.True(undo.Undo(false));
            Assert.Equal(20f, result.TestLength);
            Assert.False(undo.CanRedo());
            Assert.False(undo.Redo());
        }

        [Fact]
        public void DelOneStepUndo_KeepsTheEarlierSteps()
        {
            UndoOrRedo undo = new UndoOrRedo();
            ProfileDataCollections pdc = Profile(4);
            // With no begin/end pair, each push is its own step, so two steps exist here.
            undo.UndoPushType(3, pdc);
            pdc.DeleteHeadOrTail(1, false);
            undo.UndoPushType(3, pdc);

            // Dropping the newest step leaves the first snapshot, taken with four entries.
            Assert.True(undo.DelOneStepUndo());
            Assert.True(undo.CanUndo());
            Assert.True(undo.Undo());
            Assert.Equal(4, pdc.DeepCount);
        }

        [Fact]
        public void DelOneStepUndo_RemovesEveryEntryOfTheStep()
        {
            UndoOrRedo undo = new UndoOrRedo();
            ProfileDataCollections first = Profile(4), second = Profile(4), third = Profile(4);
            undo.UndoPushType(3, first);
            undo.UndoBeginOrEndPush(true);
            undo.UndoPushType(UndoOrRedoType.ProfileData, second);
            undo.UndoPushType(UndoOrRedoType.ProfileData, third);
            undo.UndoBeginOrEndPush(false);
            first.DeleteHeadOrTail(1, false);
            second.DeleteHeadOrTail(1, false);

            // The newest step holds both grouped snapshots. Deleting it removes both, so Undo
            // reaches first, and second keeps its trimmed length of 3.
            Assert.True(undo.DelOneStepUndo());
            Assert.True(undo.Undo());
            Assert.Equal(4, first.DeepCount);
            Assert.Equal(3, second.DeepCount);
            Assert.False(undo.CanUndo());
        }

        [Fact]
        public unsafe void PointerPushedSteps_AreDeletedAndErasedAtTheStepLimit()
        {
            UndoOrRedo undo = new UndoOrRedo();
            ushort us = 7;
            byte by = 3;
            // Taking pointers to locals needs the unsafe context.
            undo.UndoPushType(3, &us);
            Assert.True(undo.DelOneStepUndo());
            undo.UndoPushType(3, &by);
            Assert.True(undo.DelOneStepUndo());

            // The oldest step, a byte, is the one dropped when the step limit is passed.
            AnalisizeResult result = new AnalisizeResult { TestLength = 20f };
            undo.UndoPushType(3, &by);
            // One pointer step plus undoOrRedoStep property steps passes the limit by one.
            for (int i = 0; i < UndoOrRedo.undoOrRedoStep; i++)
            {
                undo.UndoPushType(3, result, result.TestLength, result.TestLength.GetType(), "TestLength");
            }
            // The count stays at the limit, so one step was removed on overflow.
            Assert.Equal(UndoOrRedo.undoOrRedoStep, undo.vi_undoStep.Count);
            result.TestLength = 18f;
            Assert.True(undo.Undo());
            Assert.Equal(20f, result.TestLength);
        }
    }
}
