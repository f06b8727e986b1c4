/*
 * Keeps multi-level undo and redo history in parallel lists. Each recorded item adds one entry to
 * a type list, a property-name list and a target list. Its old value goes to a per-type value
 * list, or a cloned snapshot goes to a snapshot list, and each step stores how many items it
 * spans. Callers record items through the UndoPushType overloads and group them with the
 * biginOrEnd code or with UndoBeginOrEndPush; every accepted push trims steps beyond
 * undoOrRedoStep and empties the redo side. Undo pops the newest step and restores its items
 * newest first, through reflection for named properties and through Copy or CopyHoleLine for
 * snapshots, moving the overwritten state to the redo lists; Redo does the reverse.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GarroRa
{
    /// <summary>
    /// All state belongs to the instance except undoOrRedoStep. The code relies on the k-th entries
    /// of the type, name and target lists describing the same item, and on each per-type value or
    /// snapshot list being popped from its end in the same newest-first order that items are
    /// popped.
    /// </summary>
    public class UndoOrRedo
    {
        /// <summary>
        /// Number of items recorded so far in the step being built; zero means no step is open.
        /// Closing a step writes this count to the step list and resets it to zero.
        /// </summary>
        private int n_undoStep;
        /// <summary>
        /// Set by UndoBeginOrEndPush(true) or UndoBeginPush and cleared by the matching end call.
        /// It only gates those begin and end calls; no UndoPushType overload reads it.
        /// </summary>
        private bool undoEndOrBeginPush;
        /// <summary>
        /// Scratch indexes reused by the trimming and erase code. Each one is assigned just before
        /// it is used, so no value carries over from one call to the next.
        /// </summary>
        private int vb_v;
        private int vi_v;
        private int vf_v;
        private int vs_v;
        private int vus_v;
        private int v_v;
        private int vl_v;

        // all class property

        // 栈项索引
        private List<int> _vi_undostep = new List<int>();

        /// <summary>
        /// Redo counterpart of the undo step list, one entry per redoable step holding its item
        /// count. Undo appends to it, Redo pops from the end, EraseHeadData drops from the front,
        /// and every push empties it.
        /// </summary>
        private List<int> _vi_redostep = new List<int>();

        //bool类型
        private List<bool> vb_undoValue = new List<bool>();

        //int类型
        private List<int> vi_undoValue = new List<int>();
        
        //float类型
        private List<float> vf_undoValue = new List<float>();
        
        //StringBuilder类型
        private List<StringBuilder> vs_undoValue = new List<StringBuilder>();

        /// <summary>
        /// Old UInt16 values, read through ushort pointers or supplied for named UInt16 properties;
        /// popped from the end by UndoProperty.
        /// </summary>
        private List<UInt16> vus_undoValue = new List<UInt16>();
        
        //DataElement 类型
        private List<DataElement> v_undoDataEle = new List<DataElement>();
        
        //属性名 字符串格式
        private List<string> v_undoPropertyName = new List<string>();
        
        //ProfileDataCollections 类型
        private List<ProfileDataCollections> v_undoProfileData = new List<ProfileDataCollections>();

        /// <summary>
        /// Cloned HoleLineData snapshots. Undo writes one back through CopyHoleLine rather than a
        /// Copy method, and no Clear call is made on them when they are dropped.
        /// </summary>
        private List<HoleLineData> v_undoHoleLine = new List<HoleLineData>();

        /// <summary>
        /// Old byte values, read through byte pointers or supplied for named Byte properties.
        /// </summary>
        private List<byte> vy_undoValue = new List<byte>();

        /// <summary>
        /// Type of each recorded item, one entry per item. Undo, Redo, DelOneStepUndo and
        /// EraseHeadData branch on it for unnamed items; for named properties it is the type the
        /// caller passed.
        /// </summary>
        private List<Type> vs_undoValueType = new List<Type>();

        /// <summary>
        /// Target of each item: for the pointer overloads the pointer boxed as a long, otherwise
        /// the live object whose state Undo restores.
        /// </summary>
        private List<object> vl_undoValueAddress = new List<object>();

        #region Redo

        /// <summary>
        /// The redo lists mirror the undo lists one for one. Only Undo and UndoProperty fill them,
        /// and Redo, EraseHeadData and RedoClearAll empty them.
        /// </summary>
        private List<bool> vb_redoValue = new List<bool>();

        /// <summary>
        /// Values that named Int32 properties held just before Undo overwrote them.
        /// </summary>
        private List<int> vi_redoValue = new List<int>();

        private List<float> vf_redoValue = new List<float>();

        private List<StringBuilder> vs_redoValue = new List<StringBuilder>();

        private List<UInt16> vus_redoValue = new List<UInt16>();

        /// <summary>
        /// Clones of live DataElement objects, taken by Undo just before the undo snapshot is
        /// copied over them.
        /// </summary>
        private List<DataElement> v_redoDataEle = new List<DataElement>();

        /// <summary>
        /// Property name per redo item; null marks a snapshot item, and a non-empty name sends Redo
        /// to RedoProperty.
        /// </summary>
        private List<string> v_redoPropertyName = new List<string>();

        private List<Type> vs_redoValueType = new List<Type>();

        /// <summary>
        /// Live targets of redo items. Only named properties and snapshot objects reach this list,
        /// because the pointer entries never get past Undo.
        /// </summary>
        private List<object> vl_redoValueAddress = new List<object>();

        /// <summary>
        /// Clones of live ProfileDataCollections objects taken by Undo before restoring; they are
        /// cleared with Clear(true) when Redo consumes them.
        /// </summary>
        private List<ProfileDataCollections> v_redoProfileData = new List<ProfileDataCollections>();

        /// <summary>
        /// Clones of live HoleLineData objects taken by Undo; Redo copies them back through
        /// CopyHoleLine.
        /// </summary>
        private List<HoleLineData> v_redoHoleLine = new List<HoleLineData>();

        private List<byte> vy_redoValue = new List<byte>();

        #endregion Redo

        /// <summary>
        /// 当点击撤销按钮时撤销的次数
        /// </summary>
        public static int undoOrRedoStep = 30;  // 默认撤销30

        #region public

        /// <summary>
        /// The lists are all created by their field initializers, so construction needs no further
        /// work.
        /// </summary>
        public UndoOrRedo()
        {
            
        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread and empties both stacks. It calls Clear
        /// on every stored DataElement snapshot and every ProfileDataCollections snapshot it finds.
        /// </summary>
        ~UndoOrRedo()
        {
            UndoClearAll();
            RedoClearAll();
        }

        /// <summary>
        /// Returns the live undo step list itself, not a copy, so a caller that changes it changes
        /// the stored history. Entries are item counts, oldest step first.
        /// </summary>
        public List<int> vi_undoStep
        {
            get
            {
                return _vi_undostep;
            }
        }

        /// <summary>
        /// Returns the live redo step list; the last entry is the step Redo will apply next.
        /// </summary>
        public List<int> vi_redoStep
        {
            get
            {
                return _vi_redostep;
            }
        }

        /// <summary>
        /// Records the bool at bt as one item of an undo step. It returns false with a prompt when
        /// the grouping code does not fit the open step. biginOrEnd 0 opens a step, 1 adds to it, 2
        /// adds and closes it, and 3 records a one-item step. Example: calls with 0, 1, 2 move
        /// n_undoStep to 1, 2, 3, then append 3 to the step list and reset the counter to 0.
        /// </summary>
        unsafe public bool UndoPushType(int biginOrEnd, bool* bt)
        {
            if (biginOrEnd == 0)//第一次进入数据入
            {
                // Opening a step is refused while another step is still open; in that case nothing
                // at all is recorded.
                if (n_undoStep == 0)
                {
                    n_undoStep = 1;
                    // The pointer is kept only as a number beside the value read through it. Later
                    // code removes this entry but never reads through it.
                    vl_undoValueAddress.Add((long)bt);
                    vb_undoValue.Add(*bt);
                    // Boxing the value yields typeof(bool), which the trimming and deletion code
                    // match against "System.Boolean".
                    vs_undoValueType.Add(((bool)*bt).GetType());
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 1)//非首次进入数据读入
            {
                // Adding is accepted whenever the counter is not negative, which the shown
                // assignments always keep true. So code 1 can also start counting from zero after
                // UndoBeginOrEndPush(true) without a preceding 0.
                if (n_undoStep >= 0)
                {
                    n_undoStep += 1;
                    vl_undoValueAddress.Add((long)bt);
                    vb_undoValue.Add(*bt);
                    vs_undoValueType.Add(((bool)*bt).GetType());
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 2) //最一次进入数据读入
            {
                // Closing needs at least one item already in the open step. The closing item is
                // counted before the total is written, so 0, 2 gives a step of 2.
                if (n_undoStep > 0)
                {
                    n_undoStep += 1;

                    vl_undoValueAddress.Add((long)bt);
                    vb_undoValue.Add(*bt);
                    vs_undoValueType.Add(((bool)*bt).GetType());

                    // This count is what Undo, Redo, DelOneStepUndo and EraseHeadData later use to
                    // know how many items belong together.
                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 3)//只进入了一次写入
            {
                // A one-item step is refused while another step is open, so it cannot land in the
                // middle of a partial group.
                if (n_undoStep == 0)
                {
                    n_undoStep += 1; //将n_undo 设置为非0值

                    vl_undoValueAddress.Add((long)bt);
                    vb_undoValue.Add(*bt);
                    vs_undoValueType.Add(((bool)*bt).GetType());
                    // Writes a step of exactly one item, because n_undoStep is 1 at this point.
                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            // The null name marks the item as not being a named property, so Undo and the erase
            // code branch on its type instead.
            v_undoPropertyName.Add(null);

            // Each accepted push trims history beyond undoOrRedoStep and then discards all redo
            // steps. Redoing older changes would otherwise overwrite the one just recorded.
            EraseHeadData();
            RedoClearAll();
            return true;
        }

        /// <summary>
        /// Same grouping rules as the bool overload; the int read through it goes to the int value
        /// list.
        /// </summary>
        unsafe public bool UndoPushType(int biginOrEnd,int* it)
        {
            if (biginOrEnd == 0)//第一次进入数据入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep = 1;
                    vl_undoValueAddress.Add((long)it);
                    vi_undoValue.Add(*it);
                    // Boxing gives typeof(int), the type the trimming code compares with
                    // "System.Int32".
                    vs_undoValueType.Add(((Int32)(*it)).GetType());
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 1)//非首次进入数据读入
            {
                if (n_undoStep >= 0)
                {
                    n_undoStep += 1;
                    vl_undoValueAddress.Add((long)it);
                    vi_undoValue.Add(*it);
                    vs_undoValueType.Add(((Int32)(*it)).GetType());
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 2) //最一次进入数据读入
            {
                if (n_undoStep > 0)
                {
                    n_undoStep += 1;

                    vl_undoValueAddress.Add((long)it);
                    vi_undoValue.Add(*it);
                    vs_undoValueType.Add(((Int32)(*it)).GetType());
                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 3)//只进入了一次写入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep += 1; //将n_undo 设置为非0值

                    vl_undoValueAddress.Add((long)it);
                    vi_undoValue.Add(*it);
                    vs_undoValueType.Add(((Int32)(*it)).GetType());

                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            v_undoPropertyName.Add(null);

            EraseHeadData();
            RedoClearAll();
            return true;
        }

        /// <summary>
        /// Same grouping rules as the bool overload; the float read through it goes to the float
        /// value list and is matched as "System.Single".
        /// </summary>
        unsafe public bool UndoPushType(int biginOrEnd, float* ft)
        {
            if (biginOrEnd == 0)//第一次进入数据入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep = 1;
                    vl_undoValueAddress.Add((long)ft);
                    vf_undoValue.Add(*ft);
                    vs_undoValueType.Add(((float)*ft).GetType());
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 1)//非首次进入数据读入
            {
                if (n_undoStep >= 0)
                {
                    n_undoStep += 1;
                    vl_undoValueAddress.Add((long)ft);
                    vf_undoValue.Add(*ft);
                    vs_undoValueType.Add(((float)*ft).GetType());
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 2) //最一次进入数据读入
            {
                if (n_undoStep > 0)
                {
                    n_undoStep += 1;

                    vl_undoValueAddress.Add((long)ft);
                    vf_undoValue.Add(*ft);
                    vs_undoValueType.Add(((float)*ft).GetType());
                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 3)//只进入了一次写入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep += 1; //将n_undo 设置为非0值

                    vl_undoValueAddress.Add((long)ft);
                    vf_undoValue.Add(*ft);
                    vs_undoValueType.Add(((float)*ft).GetType());

                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            v_undoPropertyName.Add(null);

            EraseHeadData();
            RedoClearAll();
            return true;
        }

        public bool UndoPushType(int biginOrEnd, StringBuilder st)
        {
            if (st == null)
            {
                PromptDataEmpty();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same grouping rules as the bool overload, storing the ushort read through ust in the
        /// UInt16 value list.
        /// </summary>
        unsafe public bool UndoPushType(int biginOrEnd, ushort* ust)
        {
            if (biginOrEnd == 0)//第一次进入数据入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep = 1;
                    vl_undoValueAddress.Add((long)ust);
                    vus_undoValue.Add(*ust);
                    vs_undoValueType.Add(((UInt16)(*ust)).GetType());
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 1)//非首次进入数据读入
            {
                if (n_undoStep >= 0)
                {
                    n_undoStep += 1;
                    vl_undoValueAddress.Add((long)ust);
                    vus_undoValue.Add(*ust);
                    vs_undoValueType.Add(((UInt16)(*ust)).GetType());
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 2) //最一次进入数据读入
            {
                if (n_undoStep > 0)
                {
                    n_undoStep += 1;

                    vl_undoValueAddress.Add((long)ust);
                    vus_undoValue.Add(*ust);
                    vs_undoValueType.Add(((UInt16)(*ust)).GetType());
                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 3)//只进入了一次写入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep += 1; //将n_undo 设置为非0值

                    vl_undoValueAddress.Add((long)ust);
                    vus_undoValue.Add(*ust);
                    vs_undoValueType.Add(((UInt16)(*ust)).GetType());

                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            v_undoPropertyName.Add(null);

            EraseHeadData();
            RedoClearAll();
            return true;
        }


        /// <summary>
        /// Records a live DataElement. The reference is kept as the target, and a clone from
        /// CloneTo is kept as the snapshot that Undo copies back into it. The element is
        /// dereferenced at once, so it must not be null.
        /// </summary>
        public bool UndoPushType(int biginOrEnd, DataElement DataEle)
        {
            if (biginOrEnd == 0)//第一次进入数据入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep = 1;
                    vl_undoValueAddress.Add(DataEle);
                    v_undoDataEle.Add(DataEle.CloneTo());
                    vs_undoValueType.Add(DataEle.GetType());
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 1)//非首次进入数据读入
            {
                // Grouping follows the pointer overloads; each accepted call stores the reference,
                // the clone and the runtime type together.
                if (n_undoStep >= 0)
                {
                    n_undoStep += 1;
                    vl_undoValueAddress.Add(DataEle);
                    v_undoDataEle.Add(DataEle.CloneTo());
                    vs_undoValueType.Add(DataEle.GetType());
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 2) //最一次进入数据读入
            {
                if (n_undoStep > 0)
                {
                    n_undoStep += 1;

                    vl_undoValueAddress.Add(DataEle);
                    v_undoDataEle.Add(DataEle.CloneTo());
                    vs_undoValueType.Add(DataEle.GetType());

                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 3)//只进入了一次写入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep += 1; //将n_undo 设置为非0值

                    vl_undoValueAddress.Add(DataEle);
                    v_undoDataEle.Add(DataEle.CloneTo());
                    vs_undoValueType.Add(DataEle.GetType());

                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            v_undoPropertyName.Add(null);
            EraseHeadData();
            RedoClearAll();
            return true;
        }

        /// <summary>
        /// Records a ProfileDataCollections object. Unlike the DataElement overload, the grouping
        /// branches only move the counter, and the target, clone and type are appended once the
        /// grouping check has passed.
        /// </summary>
        public bool UndoPushType(int biginOrEnd, ProfileDataCollections pfdct)
        {
            if (biginOrEnd == 0)//第一次进入数据入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep = 1;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 1)//非首次进入数据读入
            {
                if (n_undoStep >= 0)
                {
                    n_undoStep += 1;
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 2) //最一次进入数据读入
            {
                if (n_undoStep > 0)
                {
                    n_undoStep += 1;

                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 3)//只进入了一次写入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep += 1; //将n_undo 设置为非0值

                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            v_undoPropertyName.Add(null);

            // pfdct itself is stored so Undo knows which object to restore; the clone from CloneTo
            // is what it copies back with Copy.
            vl_undoValueAddress.Add(pfdct);
            v_undoProfileData.Add(pfdct.CloneTo());
            vs_undoValueType.Add(pfdct.GetType());

            EraseHeadData();
            RedoClearAll();
            return true;
        }

        /// <summary>
        /// Same layout as the ProfileDataCollections overload. The HoleLineData clone is later
        /// written back through CopyHoleLine.
        /// </summary>
        public bool UndoPushType(int biginOrEnd, HoleLineData HoleLine)
        {
            if (biginOrEnd == 0)//第一次进入数据入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep = 1;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 1)//非首次进入数据读入
            {
                if (n_undoStep >= 0)
                {
                    n_undoStep += 1;
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 2) //最一次进入数据读入
            {
                if (n_undoStep > 0)
                {
                    n_undoStep += 1;

                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 3)//只进入了一次写入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep += 1; //将n_undo 设置为非0值

                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            v_undoPropertyName.Add(null);

            vl_undoValueAddress.Add(HoleLine);
            v_undoHoleLine.Add(HoleLine.CloneTo());
            vs_undoValueType.Add(HoleLine.GetType());

            EraseHeadData();
            RedoClearAll();
            return true;
        }

        // byte类型
        unsafe public bool UndoPushType(int biginOrEnd, byte* byt)
        {
            // Byte values follow the same grouping rules as the other pointer overloads and go to
            // the byte value list.
            if (biginOrEnd == 0)//第一次进入数据入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep = 1;
                    vl_undoValueAddress.Add((long)byt);
                    vy_undoValue.Add(*byt);
                    vs_undoValueType.Add(((byte)*byt).GetType());
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 1)//非首次进入数据读入
            {
                if (n_undoStep >= 0)
                {
                    n_undoStep += 1;
                    vl_undoValueAddress.Add((long)byt);
                    vy_undoValue.Add(*byt);
                    vs_undoValueType.Add(((byte)*byt).GetType());
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 2) //最一次进入数据读入
            {
                if (n_undoStep > 0)
                {
                    n_undoStep += 1;

                    vl_undoValueAddress.Add((long)byt);
                    vy_undoValue.Add(*byt);
                    vs_undoValueType.Add(((byte)*byt).GetType());
                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 3)//只进入了一次写入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep += 1; //将n_undo 设置为非0值

                    vl_undoValueAddress.Add((long)byt);
                    vy_undoValue.Add(*byt);
                    vs_undoValueType.Add(((byte)*byt).GetType());

                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            v_undoPropertyName.Add(null);

            EraseHeadData();
            RedoClearAll();
            return true;
        }

        /// <summary>
        /// Records a named property of target. The caller supplies the old value and the property
        /// type, and Undo later writes the value back through reflection by property name. The
        /// grouping code works as in the other overloads.
        /// </summary>
        public bool UndoPushType(int biginOrEnd, object target, object value, Type PropertyType, string PropertyName)
        {
            if (biginOrEnd == 0)//第一次进入数据入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep = 1;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 1)//非首次进入数据读入
            {
                if (n_undoStep >= 0)
                {
                    n_undoStep += 1;
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 2) //最一次进入数据读入
            {
                if (n_undoStep > 0)
                {
                    n_undoStep += 1;

                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackRunning();
                    return false;
                }
            }
            else if (biginOrEnd == 3)//只进入了一次写入
            {
                if (n_undoStep == 0)
                {
                    n_undoStep += 1; //将n_undo 设置为非0值

                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }

            // These four appends keep the type, target and name entries at one shared index.
            // UndoProperty later finds the value by popping the last entry of the list that
            // matches the property's type.
            vs_undoValueType.Add(PropertyType);
            vl_undoValueAddress.Add(target);
            v_undoPropertyName.Add(PropertyName);
            UndoPushValueToList(PropertyType, value);

            EraseHeadData();
            RedoClearAll();
            return true;
        }

        /// <summary>
        /// Chooses a value list by comparing type with the Type objects for five primitive names.
        /// The cast unboxes value, so value must box exactly that type: an int boxed with
        /// typeof(float) throws InvalidCastException.
        /// </summary>
        private void UndoPushValueToList(Type type, object value)
        {
            if (type == Type.GetType("System.Boolean"))
            {
                vb_undoValue.Add((Boolean)value);
            }
            else if (type == Type.GetType("System.Int32"))
            {
                vi_undoValue.Add((Int32)value);
            }
            else if (type == Type.GetType("System.UInt16"))
            {
                vus_undoValue.Add((UInt16)value);
            }
            else if (type == Type.GetType("System.Single"))
            {
                vf_undoValue.Add((float)value);
            }
            else if (type == Type.GetType("System.Byte"))
            {
                vy_undoValue.Add((byte)value);
            }
        }

        /// <summary>
        /// Empties every undo list and resets the open-step counter. DataElement and
        /// ProfileDataCollections snapshots get their Clear call before the lists drop them;
        /// undoEndOrBeginPush is left unchanged.
        /// </summary>
        protected void UndoClearAll()
        {
            n_undoStep = 0;
            vb_undoValue.Clear();
            vi_undoValue.Clear();
            vf_undoValue.Clear();
            vs_undoValue.Clear();
            vus_undoValue.Clear();
            vs_undoValueType.Clear();
            _vi_undostep.Clear();
            vl_undoValueAddress.Clear();
            v_undoPropertyName.Clear();
            vy_undoValue.Clear();
            foreach (var data in v_undoDataEle)
            {
                if (data != null)
                    data.Clear();
            }
            v_undoDataEle.Clear();
            foreach (var data in v_undoProfileData)
            {
                if (data != null)
                    data.Clear(true);
            }
            v_undoProfileData.Clear();
            v_undoHoleLine.Clear();
        }

        /// <summary>
        /// Marks a bracketed push as open and resets the item counter; a second begin without an
        /// end is refused with a prompt.
        /// </summary>
        protected bool UndoBeginPush()
        {
            if (!undoEndOrBeginPush)
            {
                undoEndOrBeginPush = true;
                n_undoStep = 0;
                return true;
            }
            else
            {
                PromptPushStackFirstlyRunning();
                return false;
            }
        }

        /// <summary>
        /// Closes the bracket and resets the counter without writing the count to the step list.
        /// Items pushed inside the bracket therefore form no undo step of their own;
        /// UndoBeginOrEndPush(false) is the variant that writes the count.
        /// </summary>
        protected bool UndoEndPush()
        {
            if (undoEndOrBeginPush)
            {
                undoEndOrBeginPush = false;
                n_undoStep = 0;
                return true;
            }
            else
            {
                PromptEndPushStackRunning();
                return false;
            }
        }

        /// <summary>
        /// Public begin and end pair for grouping several pushes into one step. true opens the
        /// bracket and zeroes the counter; false writes the number of items pushed since then.
        /// Example: begin, three pushes with code 1, then end records one step of 3.
        /// </summary>
        public bool UndoBeginOrEndPush(bool bl)
        {
            if (bl)
            {
                if (!undoEndOrBeginPush)
                {
                    undoEndOrBeginPush = true;
                    n_undoStep = 0;
                    return true;
                }
                else
                {
                    PromptPushStackFirstlyRunning();
                    return false;
                }
            }
            else
            {
                if (undoEndOrBeginPush)
                {
                    undoEndOrBeginPush = false;
                    // A bracket with no pushes writes a step of 0. Undo later pops that step
                    // without restoring anything.
                    vi_undoStep.Add(n_undoStep);
                    n_undoStep = 0;
                    return true;
                }
                else
                {
                    PromptEndPushStackRunning();
                    return false;
                }
            }
        }

        /// <summary>
        /// Empties every redo list and calls Clear on stored snapshots. Every accepted push calls
        /// this, so redo is only possible directly after one or more Undo calls.
        /// </summary>
        protected void RedoClearAll()
        {
            vb_redoValue.Clear();
            vi_redoValue.Clear();
            vf_redoValue.Clear();
            vs_redoValue.Clear();
            vus_redoValue.Clear();
            _vi_redostep.Clear();
            vl_redoValueAddress.Clear();
            v_redoPropertyName.Clear();
            vy_redoValue.Clear();
            foreach (var data in v_redoDataEle)
            {
                if (data != null)
                    data.Clear();
            }
            v_redoDataEle.Clear();
            foreach (var data in v_redoProfileData)
            {
                data.Clear(true);
            }
            v_redoProfileData.Clear();
            v_redoHoleLine.Clear();
        }

        /// <summary>
        /// Trims both stacks from the oldest end until each holds at most undoOrRedoStep steps. For
        /// each dropped step it removes as many items as the step's count says, each from index 0
        /// of every parallel list. Example: with the cap at 30 and 31 undo steps whose first count
        /// is 2, two items leave the front and the step list shrinks to 30.
        /// </summary>
        protected bool EraseHeadData()
        {
            // The redo side is trimmed first; the callers shown in this class follow this method
            // with RedoClearAll.
            while (vi_redoStep.Count > undoOrRedoStep)
            {
                int index_r = vi_redoStep[0];//检索当前需要删除的次数
                for (int i = 0; i < index_r; i++)
                {
                    Type type_r = vs_redoValueType[0];
                    // A non-empty name means a named property item; EraseRedoProperty removes its
                    // target and value at index 0.
                    if (!string.IsNullOrEmpty(v_redoPropertyName[0]))
                    {
                        vl_v = 0;
                        if (!EraseRedoProperty(vl_v, v_redoPropertyName[vl_v]))
                        {
                            PromptDeleteRedoDatas();
                            RedoClearAll();
                            return false;
                        }
                    }
                    else if (type_r == Type.GetType("System.Boolean"))
                    {
                        vl_v = 0;
                        vl_redoValueAddress.RemoveAt(vl_v);
                        vb_v = 0;
                        vb_redoValue.RemoveAt(vb_v);
                    }
                    else if (type_r == Type.GetType("System.Int32"))
                    {
                        vl_v = 0;
                        vl_redoValueAddress.RemoveAt(vl_v);
                        vi_v = 0;
                        vi_redoValue.RemoveAt(vi_v);
                    }
                    else if (type_r == Type.GetType("System.Single"))
                    {
                        vl_v = 0;
                        vl_redoValueAddress.RemoveAt(vl_v);
                        vf_v = 0;
                        vf_redoValue.RemoveAt(vf_v);
                    }
                    else if (type_r == Type.GetType("System.UInt16"))
                    {
                        vl_v = 0;
                        vl_redoValueAddress.RemoveAt(vl_v);
                        vus_v = 0;
                        vus_redoValue.RemoveAt(vus_v);
                    }
                    else if (type_r == Type.GetType("GarroRa.DataElement"))
                    {
                        vl_v = 0;
                        vl_redoValueAddress.RemoveAt(vl_v);
                        v_v = 0;
                        DataElement td = v_redoDataEle[v_v];
                        if (td != null)
                            td.Clear();
                        v_redoDataEle.RemoveAt(v_v);
                    }
                    else if (type_r == Type.GetType("GarroRa.ProfileDataCollections"))
                    {
                        vl_v = 0;
                        vl_redoValueAddress.RemoveAt(vl_v);
                        v_v = 0;
                        ProfileDataCollections tpf = v_redoProfileData[v_v];
                        if (tpf != null)
                            tpf.Clear(false);
                        v_redoProfileData.RemoveAt(v_v);
                    }
                    else if (type_r == Type.GetType("GarroRa.HoleLineData"))
                    {
                        vl_v = 0;
                        vl_redoValueAddress.RemoveAt(vl_v);
                        v_v = 0;
                        HoleLineData tHoleL = v_redoHoleLine[v_v];
                        v_redoHoleLine.RemoveAt(v_v);
                    }
                    else
                    {
                        // An item type no branch handles shows a prompt, empties the whole redo
                        // side and stops trimming with false.
                        PromptDeleteRedoDatas();
                        RedoClearAll();
                        return false;
                    }
                    // Type and name entries are removed here for every branch, including named
                    // properties, because EraseRedoProperty leaves them in place.
                    vs_v = 0;
                    vs_redoValueType.RemoveAt(vs_v);
                    vs_v = 0;
                    v_redoPropertyName.RemoveAt(vs_v);
                }

                vi_v = 0;
                // A step's count is dropped only after all of its items are gone, so a failure
                // inside the loop leaves the step list still describing the remaining items.
                _vi_redostep.RemoveAt(vi_v);
            }
            // The undo side is trimmed the same way, oldest step first, using EraseUndoProperty
            // for named items.
            while (vi_undoStep.Count > undoOrRedoStep)
            {
                int index = vi_undoStep[0];//检索当前需要删除的次数
                for (int i = 0; i < index; i++)
                {
                    Type type = vs_undoValueType[0];
                    if (!string.IsNullOrEmpty(v_undoPropertyName[0]))
                    {
                        vl_v = 0;
                        if (!EraseUndoProperty(vl_v, v_undoPropertyName[vl_v]))
                        {
                            PromptDeleteRedoDatas();
                            UndoClearAll();
                            return false;
                        }
                    }
                    else if (type == Type.GetType("System.Boolean"))
                    {
                        vl_v = 0;
                        vl_undoValueAddress.RemoveAt(vl_v);
                        vb_v = 0;
                        vb_undoValue.RemoveAt(vb_v);
                    }
                    else if (type == Type.GetType("System.Int32"))
                    {
                        vl_v = 0;
                        vl_undoValueAddress.RemoveAt(vl_v);
                        vi_v = 0;
                        vi_undoValue.RemoveAt(vi_v);
                    }
                    else if (type == Type.GetType("System.Single"))
                    {
                        vl_v = 0;
                        vl_undoValueAddress.RemoveAt(vl_v);
                        vf_v = 0;
                        vf_undoValue.RemoveAt(vf_v);
                    }
                    else if (type == Type.GetType("System.UInt16"))
                    {
                        vl_v = 0;
                        vl_undoValueAddress.RemoveAt(vl_v);
                        vus_v = 0;
                        vus_undoValue.RemoveAt(vus_v);
                    }
                    else if (type == Type.GetType("System.Byte"))
                    {
                        vl_v = 0;
                        vl_undoValueAddress.RemoveAt(vl_v);
                        vy_undoValue.RemoveAt(0);
                    }
                    else if (type == Type.GetType("GarroRa.DataElement"))
                    {
                        vl_v = 0;
                        vl_undoValueAddress.RemoveAt(vl_v);
                        v_v = 0;
                        DataElement td = v_undoDataEle[0];
                        if (td != null)
                            td.Clear();
                        v_undoDataEle.RemoveAt(v_v);
                    }
                    else if (type == Type.GetType("GarroRa.ProfileDataCollections"))
                    {
                        vl_v = 0;
                        vl_undoValueAddress.RemoveAt(vl_v);
                        v_v = 0;
                        ProfileDataCollections tpf = v_undoProfileData[0];
                        if (tpf != null)
                            tpf.Clear(true);
                        v_undoProfileData.RemoveAt(v_v);
                    }
                    else if (type == Type.GetType("GarroRa.HoleLineData"))
                    {
                        vl_v = 0;
                        vl_undoValueAddress.RemoveAt(vl_v);
                        v_v = 0;
                        v_undoHoleLine.RemoveAt(v_v);
                    }
                    else
                    {
                        PromptDeleteRedoDatas();
                        UndoClearAll();
                        return false;
                    }
                    // As on the redo side, type and name entries are removed after the branch,
                    // whichever branch ran.
                    vi_v = 0;
                    vs_undoValueType.RemoveAt(vi_v);
                    vi_v = 0;
                    v_undoPropertyName.RemoveAt(vi_v);
                }

                vi_v = 0;
                vi_undoStep.RemoveAt(vi_v);
            }
            return true;
        }

        unsafe private bool UndoPush(int* t)
        {
            return true;
        }
        /// <summary>
        /// Restores one named property. It looks up the property on the target at addressI,
        /// optionally saves the current value, type, target and name to the redo lists, then sets
        /// the last value from the matching undo value list. It returns false when the property is
        /// missing or is not one of the five handled types, and it leaves the type and name entries
        /// at addressI for the caller.
        /// </summary>
        private bool UndoProperty(int addressI, string PropertName, bool bl_pushRedoList = true)
        {
            int address = addressI;
            object target = vl_undoValueAddress[address];
            System.Reflection.PropertyInfo info = GetPropertyInfo(target, PropertName);
            // A missing property returns false before any list is changed.
            if (info == null)
                return false;
            // The branch is chosen by the reflected property type, not by the type stored when the
            // item was pushed.
            Type type = info.PropertyType;
            if (type == Type.GetType("System.Boolean"))
            {
                vl_undoValueAddress.RemoveAt(address);
                if (bl_pushRedoList)
                {
                    vl_redoValueAddress.Add(target);
                    // The current value is read before SetValue, so the redo side receives the
                    // state that is about to be overwritten.
                    vb_redoValue.Add((Boolean)info.GetValue(target, null));
                    vs_redoValueType.Add(type);
                    v_redoPropertyName.Add(PropertName);
                }
                // The value is taken from the end because items are undone newest first, so the
                // last value of this type belongs to the current item.
                int lenB = vb_undoValue.Count - 1;
                info.SetValue(target, vb_undoValue[lenB], null);
                vb_undoValue.RemoveAt(lenB);
            }
            else if (type == Type.GetType("System.Int32"))
            {
                vl_undoValueAddress.RemoveAt(address);
                if (bl_pushRedoList)
                {
                    vl_redoValueAddress.Add(target);
                    vi_redoValue.Add((Int32)info.GetValue(target, null));
                    vs_redoValueType.Add(type);
                    v_redoPropertyName.Add(PropertName);
                }
                int lenI = vi_undoValue.Count - 1;
                info.SetValue(target, vi_undoValue[lenI], null);
                vi_undoValue.RemoveAt(lenI);
            }
            else if (type == Type.GetType("System.UInt16"))
            {
                vl_undoValueAddress.RemoveAt(address);
                if (bl_pushRedoList)
                {
                    vl_redoValueAddress.Add(target);
                    vus_redoValue.Add((UInt16)info.GetValue(target, null));
                    vs_redoValueType.Add(type);
                    v_redoPropertyName.Add(PropertName);
                }
                int lenS = vus_undoValue.Count - 1;
                info.SetValue(target, vus_undoValue[lenS], null);
                vus_undoValue.RemoveAt(lenS);
            }
            else if (type == Type.GetType("System.Single"))
            {
                vl_undoValueAddress.RemoveAt(address);
                if (bl_pushRedoList)
                {
                    vl_redoValueAddress.Add(target);
                    vf_redoValue.Add((float)info.GetValue(target, null));
                    vs_redoValueType.Add(type);
                    v_redoPropertyName.Add(PropertName);
                }
                int lenF = vf_undoValue.Count - 1;
                info.SetValue(target, vf_undoValue[lenF], null);
                vf_undoValue.RemoveAt(lenF);
            }
            else if (type == Type.GetType("System.Byte"))
            {
                vl_undoValueAddress.RemoveAt(address);
                if (bl_pushRedoList)
                {
                    vl_redoValueAddress.Add(target);
                    vy_redoValue.Add((byte)info.GetValue(target, null));
                    vs_redoValueType.Add(type);
                    v_redoPropertyName.Add(PropertName);
                }
                int lenY = vy_undoValue.Count - 1;
                info.SetValue(target, vy_undoValue[lenY], null);
                vy_undoValue.RemoveAt(lenY);
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Searches target's public properties in order for an exact, case-sensitive name match and
        /// returns null when none matches. target must not be null, since GetType is called on it.
        /// </summary>
        private System.Reflection.PropertyInfo GetPropertyInfo(object target, string ProperName)
        {
            System.Reflection.PropertyInfo[] lstInfo = target.GetType().GetProperties();
            foreach (var properInfo in lstInfo)
            {
                if (properInfo.Name == ProperName)
                {
                    return properInfo;
                }
            }
            return null;
        }
        /// <summary>
        /// Mirror of UndoProperty. It reads the target from the redo lists, saves the current value
        /// to the undo lists when bl_pushUndoList is true, and writes the last matching redo value
        /// back.
        /// </summary>
        private bool RedoProperty(int addressI, string PropertyName, bool bl_pushUndoList = true)
        {
            object target = vl_redoValueAddress[addressI];
            System.Reflection.PropertyInfo info = GetPropertyInfo(target, PropertyName);
            if (info == null)
                return false;
            Type type = info.PropertyType;
            int address = addressI;
            if (type == Type.GetType("System.Boolean"))
            {
                vl_redoValueAddress.RemoveAt(address);
                if (bl_pushUndoList)
                {
                    vl_undoValueAddress.Add(target);
                    vb_undoValue.Add((Boolean)info.GetValue(target, null));
                    vs_undoValueType.Add(type);
                    v_undoPropertyName.Add(PropertyName);
                }
                int lenB = vb_redoValue.Count - 1;
                info.SetValue(target, vb_redoValue[lenB], null);
                vb_redoValue.RemoveAt(lenB);
            }
            else if (type == Type.GetType("System.Int32"))
            {
                vl_redoValueAddress.RemoveAt(address);
                if (bl_pushUndoList)
                {
                    vl_undoValueAddress.Add(target);
                    vi_undoValue.Add((Int32)info.GetValue(target, null));
                    vs_undoValueType.Add(type);
                    v_undoPropertyName.Add(PropertyName);
                }
                int lenI = vi_redoValue.Count - 1;
                info.SetValue(target, vi_redoValue[lenI], null);
                vi_redoValue.RemoveAt(lenI);
            }
            else if (type == Type.GetType("System.UInt16"))
            {
                vl_redoValueAddress.RemoveAt(address);
                if (bl_pushUndoList)
                {
                    vl_undoValueAddress.Add(target);
                    vus_undoValue.Add((UInt16)info.GetValue(target, null));
                    vs_undoValueType.Add(type);
                    v_undoPropertyName.Add(PropertyName);
                }
                int lenS = vus_redoValue.Count - 1;
                info.SetValue(target, vus_redoValue[lenS], null);
                vus_redoValue.RemoveAt(lenS);
            }
            else if (type == Type.GetType("System.Single"))
            {
                vl_redoValueAddress.RemoveAt(address);
                if (bl_pushUndoList)
                {
                    vl_undoValueAddress.Add(target);
                    vf_undoValue.Add((float)info.GetValue(target, null));
                    vs_undoValueType.Add(type);
                    v_undoPropertyName.Add(PropertyName);
                }
                int lenF = vf_redoValue.Count - 1;
                info.SetValue(target, vf_redoValue[lenF], null);
                vf_redoValue.RemoveAt(lenF);
            }
            else if (type == Type.GetType("System.Byte"))
            {
                vl_redoValueAddress.RemoveAt(address);
                if (bl_pushUndoList)
                {
                    vl_undoValueAddress.Add(target);
                    vy_undoValue.Add((byte)info.GetValue(target, null));
                    vs_undoValueType.Add(type);
                    v_undoPropertyName.Add(PropertyName);
                }
                int lenY = vy_redoValue.Count - 1;
                info.SetValue(target, vy_redoValue[lenY], null);
                vy_redoValue.RemoveAt(lenY);
            }
            return true;
        }

        /// <summary>
        /// 撤销一步：从最后一项起逐项恢复（属性经UndoProperty，DataElement、ProfileDataCollections、HoleLineData经快照），
        /// bl_pushRedoList为true时把恢复前的当前值压入重做栈，为false时这一步直接丢弃
        /// </summary>
        public bool Undo(bool bl_pushRedoList = true)
        {
            // With no recorded step there is nothing to undo; nothing is changed and no prompt is
            // shown.
            if (vi_undoStep.Count <= 0)
                return false;
            int lenStep = vi_undoStep.Count - 1;
            // Example: a step of 3 pops the three newest items, each pass working on the current
            // last index.
            int iStep = vi_undoStep[lenStep];
            vi_undoStep.RemoveAt(lenStep);
            for (int i = 0; i < iStep; i++)
            {
                // The last index shrinks by one per pass, because each branch removes the target
                // entry and the end of the pass removes the type and name entries.
                int last = vs_undoValueType.Count - 1;
                Type type = vs_undoValueType[last];
                string name = v_undoPropertyName[last];
                object target = vl_undoValueAddress[last];
                // A named item is handled entirely by UndoProperty, which removes the target, pops
                // the value and adds all redo entries itself.
                if (!string.IsNullOrEmpty(name))
                {
                    if (!UndoProperty(last, name, bl_pushRedoList))
                    {
                        PromptUndoError();
                        UndoClearAll();
                        return false;
                    }
                }
                else if (type == Type.GetType("GarroRa.DataElement"))
                {
                    vl_undoValueAddress.RemoveAt(last);
                    int lenV = v_undoDataEle.Count - 1;
                    // With bl_pushRedoList the live element is cloned to the redo side first, so
                    // Redo can bring back the state that the undo snapshot overwrites.
                    if (bl_pushRedoList)
                    {
                        vl_redoValueAddress.Add(target);
                        v_redoDataEle.Add(((DataElement)target).CloneTo());
                    }
                    ((DataElement)target).Copy(v_undoDataEle[lenV]);
                    // The snapshot is cleared only after its content has been copied into the
                    // target, then removed from the list.
                    v_undoDataEle[lenV].Clear();
                    v_undoDataEle.RemoveAt(lenV);
                }
                else if (type == Type.GetType("GarroRa.ProfileDataCollections"))
                {
                    vl_undoValueAddress.RemoveAt(last);
                    int lenV = v_undoProfileData.Count - 1;
                    if (bl_pushRedoList)
                    {
                        vl_redoValueAddress.Add(target);
                        v_redoProfileData.Add(((ProfileDataCollections)target).CloneTo());
                    }
                    ((ProfileDataCollections)target).Copy(v_undoProfileData[lenV]);
                    // ProfileDataCollections snapshots are cleared with true here, the same
                    // argument UndoClearAll uses.
                    v_undoProfileData[lenV].Clear(true);
                    v_undoProfileData.RemoveAt(lenV);
                }
                else if (type == Type.GetType("GarroRa.HoleLineData"))
                {
                    vl_undoValueAddress.RemoveAt(last);
                    int lenV = v_undoHoleLine.Count - 1;
                    if (bl_pushRedoList)
                    {
                        vl_redoValueAddress.Add(target);
                        v_redoHoleLine.Add(((HoleLineData)target).CloneTo());
                    }
                    // HoleLineData is written back member by member through CopyHoleLine, and its
                    // snapshot is removed without a Clear call.
                    CopyHoleLine((HoleLineData)target, v_undoHoleLine[lenV]);
                    v_undoHoleLine.RemoveAt(lenV);
                }
                else
                {
                    //指针方式入栈的值没有调用者，不能恢复
                    PromptUndoError();
                    // Items of this step that were already restored stay restored, while the rest
                    // of the undo history is cleared.
                    UndoClearAll();
                    return false;
                }
                // Snapshot items get their type and a null name on the redo side here; named
                // properties already received theirs in UndoProperty.
                if (bl_pushRedoList && string.IsNullOrEmpty(name))
                {
                    vs_redoValueType.Add(type);
                    v_redoPropertyName.Add(null);
                }
                vs_undoValueType.RemoveAt(last);
                v_undoPropertyName.RemoveAt(last);
            }
            // Without bl_pushRedoList the step leaves no redo entry, so its change cannot be
            // redone.
            if (bl_pushRedoList)
                _vi_redostep.Add(iStep);
            return true;
        }

        /// <summary>
        /// 重做一步：与Undo相反，恢复前的当前值压回撤销栈
        /// </summary>
        public bool Redo()
        {
            // An empty redo list returns false without a prompt. Redo always saves the overwritten
            // state back to the undo lists and does not call EraseHeadData.
            if (vi_redoStep.Count <= 0)
                return false;
            int lenStep = vi_redoStep.Count - 1;
            int iStep = vi_redoStep[lenStep];
            // The count is removed through the backing field, which is the same list that
            // vi_redoStep returns.
            _vi_redostep.RemoveAt(lenStep);
            for (int i = 0; i < iStep; i++)
            {
                int last = vs_redoValueType.Count - 1;
                Type type = vs_redoValueType[last];
                string name = v_redoPropertyName[last];
                object target = vl_redoValueAddress[last];
                if (!string.IsNullOrEmpty(name))
                {
                    // RedoProperty runs with its default, so the overwritten value always goes
                    // back to the undo lists.
                    if (!RedoProperty(last, name))
                    {
                        PromptRedoError();
                        RedoClearAll();
                        return false;
                    }
                }
                else if (type == Type.GetType("GarroRa.DataElement"))
                {
                    vl_redoValueAddress.RemoveAt(last);
                    int lenV = v_redoDataEle.Count - 1;
                    vl_undoValueAddress.Add(target);
                    // The live element is cloned onto the undo side before the redo snapshot is
                    // copied into it.
                    v_undoDataEle.Add(((DataElement)target).CloneTo());
                    ((DataElement)target).Copy(v_redoDataEle[lenV]);
                    // The redo snapshot is cleared after its content has been copied into the live
                    // element.
                    v_redoDataEle[lenV].Clear();
                    v_redoDataEle.RemoveAt(lenV);
                }
                else if (type == Type.GetType("GarroRa.ProfileDataCollections"))
                {
                    vl_redoValueAddress.RemoveAt(last);
                    int lenV = v_redoProfileData.Count - 1;
                    vl_undoValueAddress.Add(target);
                    v_undoProfileData.Add(((ProfileDataCollections)target).CloneTo());
                    ((ProfileDataCollections)target).Copy(v_redoProfileData[lenV]);
                    v_redoProfileData[lenV].Clear(true);
                    v_redoProfileData.RemoveAt(lenV);
                }
                else if (type == Type.GetType("GarroRa.HoleLineData"))
                {
                    vl_redoValueAddress.RemoveAt(last);
                    int lenV = v_redoHoleLine.Count - 1;
                    vl_undoValueAddress.Add(target);
                    // The HoleLineData is cloned to the undo side, then the redo clone's members
                    // are copied in through CopyHoleLine.
                    v_undoHoleLine.Add(((HoleLineData)target).CloneTo());
                    CopyHoleLine((HoleLineData)target, v_redoHoleLine[lenV]);
                    v_redoHoleLine.RemoveAt(lenV);
                }
                else
                {
                    PromptRedoError();
                    RedoClearAll();
                    return false;
                }
                // Snapshot items get a type entry and a null name on the undo side; named items
                // already got theirs in RedoProperty.
                if (string.IsNullOrEmpty(name))
                {
                    vs_undoValueType.Add(type);
                    v_undoPropertyName.Add(null);
                }
                vs_redoValueType.RemoveAt(last);
                v_redoPropertyName.RemoveAt(last);
            }
            // The same count goes back to the undo side, so a following Undo pops exactly these
            // items again.
            vi_undoStep.Add(iStep);
            return true;
        }

        /// <summary>
        /// Assigns the nine listed members of src to des in place, so des keeps its identity for
        /// any code holding it; members not listed are left unchanged.
        /// </summary>
        private void CopyHoleLine(HoleLineData des, HoleLineData src)
        {
            des.DeepValue = src.DeepValue;
            des.Num = src.Num;
            des.IsVaild = src.IsVaild;
            des.HolelineT = src.HolelineT;
            des.HoleLineTA = src.HoleLineTA;
            des.HoleLineM = src.HoleLineM;
            des.MudVoiceSpeed = src.MudVoiceSpeed;
            des.TestTimeSpan = src.TestTimeSpan;
            des.Amplitude = src.Amplitude;
        }

        /// <summary>
        /// Removes the newest undo step without restoring anything and without touching the redo
        /// side. If any core list is empty, or every value and snapshot list is empty, it clears
        /// all undo history and returns false instead.
        /// </summary>
        public bool DelOneStepUndo()
        {
            if (vi_undoStep.Count <= 0 || vl_undoValueAddress.Count <= 0
                || vs_undoValueType.Count <= 0 ||
                (vb_undoValue.Count <= 0 && vi_undoValue.Count <= 0 && vf_undoValue.Count <= 0
                && vus_undoValue.Count <= 0 && v_undoDataEle.Count <= 0
                && v_undoProfileData.Count == 0 && v_undoHoleLine.Count == 0 && vy_undoValue.Count == 0))
            {
                UndoClearAll();
                return false;
            }
            else
            {
                // Example: a last step count of 2 removes the two newest items from every list.
                int lenUStep = vi_undoStep.Count - 1;
                int iStep = vi_undoStep[lenUStep];
                vi_undoStep.RemoveAt(lenUStep);

                for (int i = 0; i < iStep; i++)
                {
                    // The type entry is removed first. The index is then recomputed from the
                    // target list, which still holds this item, so lenUStep is its last index for
                    // both the targets and the names.
                    lenUStep = vs_undoValueType.Count - 1;
                    Type type = vs_undoValueType[lenUStep];
                    vs_undoValueType.RemoveAt(lenUStep);

                    lenUStep = vl_undoValueAddress.Count - 1;
                    if (!string.IsNullOrEmpty(v_undoPropertyName[lenUStep]))
                    {
                        // EraseUndoProperty removes the target and value for a named item; the
                        // type entry is already gone and the name entry is removed after the
                        // branch.
                        if (!EraseUndoProperty(lenUStep, v_undoPropertyName[lenUStep]))
                        {
                            PromptUndoError();
                            UndoClearAll();
                            return false;
                        }
                    }
                    else if (type == Type.GetType("System.Boolean"))
                    {
                        vl_undoValueAddress.RemoveAt(lenUStep);
                        int lenUValue = vb_undoValue.Count - 1;
                        vb_undoValue.RemoveAt(lenUValue);
                    }
                    else if (type == Type.GetType("System.Int32"))
                    {
                        vl_undoValueAddress.RemoveAt(lenUStep);
                        int lenUValue = vi_undoValue.Count - 1;
                        vi_undoValue.RemoveAt(lenUValue);
                    }
                    else if (type == Type.GetType("System.UInt16"))
                    {
                        vl_undoValueAddress.RemoveAt(lenUStep);
                        int lenUValue = vus_undoValue.Count - 1;
                        vus_undoValue.RemoveAt(lenUValue);
                    }
                    else if (type == Type.GetType("System.Single"))
                    {
                        vl_undoValueAddress.RemoveAt(lenUStep);
                        int lenUValue = vf_undoValue.Count - 1;
                        vf_undoValue.RemoveAt(lenUValue);
                    }
                    else if (type == Type.GetType("System.Byte"))
                    {
                        vl_undoValueAddress.RemoveAt(lenUStep);
                        int lenUValue = vy_undoValue.Count - 1;
                        vy_undoValue.RemoveAt(lenUValue);
                    }
                    else if (type == Type.GetType("GarroRa.DataElement"))
                    {
                        vl_undoValueAddress.RemoveAt(lenUStep);
                        int lenUValue = v_undoDataEle.Count - 1;
                        DataElement td = v_undoDataEle[lenUValue];
                        if (td != null)
                            td.Clear();
                        v_undoDataEle.RemoveAt(lenUValue);
                    }
                    else if (type == Type.GetType("GarroRa.ProfileDataCollections"))
                    {
                        vl_undoValueAddress.RemoveAt(lenUStep);
                        int lenUValue = v_undoProfileData.Count - 1;
                        ProfileDataCollections tpf = v_undoProfileData[lenUValue];
                        if (tpf != null)
                            tpf.Clear(true);
                        v_undoProfileData.RemoveAt(lenUValue);
                    }
                    else if (type == Type.GetType("GarroRa.HoleLineData"))
                    {
                        vl_undoValueAddress.RemoveAt(lenUStep);
                        int lenUValue = v_undoHoleLine.Count - 1;
                        v_undoHoleLine.RemoveAt(lenUValue);
                    }
                    else
                    {
                        PromptUndoError();
                        UndoClearAll();
                        return false;
                    }
                    // The name entry is removed last, after every branch, for named and unnamed
                    // items alike.
                    lenUStep = v_undoPropertyName.Count - 1;
                    v_undoPropertyName.RemoveAt(lenUStep);
                }
            }
            return true;
        }

        /// <summary>
        /// Empties both stacks and resets the open-step counter; undoEndOrBeginPush keeps its
        /// value.
        /// </summary>
        public void ClearAll()
        {
            RedoClearAll();
            UndoClearAll();
        }

        /// <summary>
        /// True when at least one undo step is recorded, even a step of zero items.
        /// </summary>
        public bool CanUndo()
        {
            return vi_undoStep.Count > 0;
        }
        /// <summary>
        /// True when at least one step is on the redo side, which only Undo can add after the
        /// latest push.
        /// </summary>
        public bool CanRedo()
        {
            return vi_redoStep.Count > 0;
        }

        /// <summary>
        /// Removes the target and stored value of a named redo item without restoring it;
        /// EraseHeadData calls it with index 0. It branches on the reflected property type and
        /// returns false when the property is missing or of another type. Type and name entries are
        /// left to the caller.
        /// </summary>
        private bool EraseRedoProperty(int addressI, string PropertyName)
        {
            object target = vl_redoValueAddress[addressI];
            System.Reflection.PropertyInfo info = GetPropertyInfo(target, PropertyName);
            if (info == null)
                return false;
            Type type = info.PropertyType;
            int address = addressI;
            if (type == Type.GetType("System.Boolean"))
            {
                vl_redoValueAddress.RemoveAt(address);
                vb_v = address;
                vb_redoValue.RemoveAt(vb_v);
            }
            else if (type == Type.GetType("System.Int32"))
            {
                vl_redoValueAddress.RemoveAt(address);
                vi_v = address;
                vi_redoValue.RemoveAt(address);
            }
            else if (type == Type.GetType("System.UInt16"))
            {
                vl_redoValueAddress.RemoveAt(address);
                vus_v = address;
                vus_redoValue.RemoveAt(vus_v);
            }
            else if (type == Type.GetType("System.Single"))
            {
                vl_redoValueAddress.RemoveAt(address);
                vs_v = address;
                vf_redoValue.RemoveAt(vs_v);
            }
            else if (type == Type.GetType("System.Byte"))
            {
                vl_redoValueAddress.RemoveAt(address);
                vy_redoValue.RemoveAt(address);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Undo-side counterpart of EraseRedoProperty, called by EraseHeadData with index 0 and by
        /// DelOneStepUndo with the last index.
        /// </summary>
        private bool EraseUndoProperty(int addressI, string PropertName)
        {
            int address = addressI;
            object target = vl_undoValueAddress[address];
            System.Reflection.PropertyInfo info = GetPropertyInfo(target, PropertName);
            if (info == null)
                return false;
            Type type = info.PropertyType;
            if (type == Type.GetType("System.Boolean"))
            {
                vl_undoValueAddress.RemoveAt(address);
                vb_v = address;
                vb_undoValue.RemoveAt(vb_v);
            }
            else if (type == Type.GetType("System.Int32"))
            {
                vl_undoValueAddress.RemoveAt(address);
                vi_v = address;
                vi_undoValue.RemoveAt(vi_v);
            }
            else if (type == Type.GetType("System.UInt16"))
            {
                vl_undoValueAddress.RemoveAt(address);
                vus_v = address;
                vus_undoValue.RemoveAt(vus_v);
            }
            else if (type == Type.GetType("System.Single"))
            {
                vl_undoValueAddress.RemoveAt(address);
                vs_v = address;
                vf_undoValue.RemoveAt(vs_v);
            }
            else if (type == Type.GetType("System.Byte"))
            {
                vl_undoValueAddress.RemoveAt(address);
                vy_undoValue.RemoveAt(address);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each prompt method shows one localized message looked up by resource key through
        /// CLanguageHelper and displayed by ShareElement; none of them changes any list.
        /// </summary>
        private void PromptPushStackFirstlyRunning()
        {
            ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("UndoOrRedoMessage.PushStackFirstlyRunning"));
        }
        private void PromptPushStackRunning()
        {
            ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("UndoOrRedoMessage.PushStackRunning"));
        }
        private void PromptEndPushStackRunning()
        {
            ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("UndoOrRedoMessage.EndPushStackRunning"));
        }
        private void PromptDeleteRedoDatas()
        {
            ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("UndoOrRedoMessage.DeleteRedoDatas"));
        }
        private void PromptUndoError()
        {
            ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("UndoOrRedoMessage.UndoError"));
        }
        private void PromptRedoError()
        {
            ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("UndoOrRedoMessage.RedoError"));
        }
        private void PromptDataEmpty()
        {
            ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("UndoOrRedoMessage.DataEmpty"));
        }

        #endregion
    }
}
