/*
 * Static helpers that map internal bookmark parameter names to display labels and sort them into
 * count, graph and graph-range names, plus a counter list for batch summaries. CountParaNameList
 * and InitializedCountParaValueList line up by position, so IndexOfCountParaList turns a count
 * name into the slot that holds its value. UpdateCountInfoBookMarkValue then updates those slots
 * once per inspected file. GetBookMarkDictionary and CountParaNameList build new instances on each
 * call, so callers may change what they get.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroRa.Model.Report.BookMark
{
    public class BookMarkDictionary
    {
        public BookMarkDictionary()
        {
        }

        ~BookMarkDictionary()
        {
        }
        /// <summary>
        /// Returns "" when the dictionary is null or empty, even for Extend names, and also "" for
        /// a name missing from the dictionary.
        /// </summary>
        public static string ParaNameOf(string strInnerParaName,
            Dictionary<string, string> _dictionary)
        {
            if (null == _dictionary || 0 >= _dictionary.Count)
            {
                return "";
            }
            if (strInnerParaName.StartsWith("Extend"))
            {
                // Keeps the text after the six-character "Extend" prefix. "Extend3" gives the
                // localized extend label followed by "3", and a bare "Extend" gives the label
                // alone.
                string strExtend = (6 >= strInnerParaName.Length ? "" : strInnerParaName.Substring(6, strInnerParaName.Length - 6));
                return CLanguageHelper.FromResourceDictionary("MarkItemModify.Extend") + strExtend;
            }
            if (!_dictionary.ContainsKey(strInnerParaName))
            {
                return "";
            }
            return _dictionary[strInnerParaName];
        }

        /// <summary>
        /// False for a null or empty list; otherwise an exact membership test.
        /// </summary>
        public static bool IsCountInfo(string strInnerParaName, List<string> countParaNameList)
        {
            if (null == countParaNameList || 0 >= countParaNameList.Count)
            {
                return false;
            }
            if (countParaNameList.Contains(strInnerParaName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exact, case-sensitive match, so a name such as "Graph1" is not a graph here.
        /// </summary>
        public static bool IsGraph(string strInnerParaName)
        {
            if("Graph" == strInnerParaName)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The page-count, start-page and end-page names mark a graph range rather than a graph
        /// itself.
        /// </summary>
        public static bool IsGraphRangeFlag(string strInnerParaName)
        {
            if ("GraphPagesNum" == strInnerParaName)
            {
                return true;
            }
            if ("GraphPageStart" == strInnerParaName
                || "GraphPageEnd" == strInnerParaName)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keys are internal parameter names and values are the display labels ParaNameOf returns
        /// for them.
        /// </summary>
        public static Dictionary<string, string> GetBookMarkDictionary()
        {
            return new Dictionary<string, string>()
            {
                //完整性检测报告
                {"ProjectName","工程名称"},
                {"InspectUnit","检测单位"},
                {"HoleNo","孔(槽)号"},
                {"Diameter","孔(槽)径(mm)"},
                {"Concrete","设计强度"},
                {"InspectDate","检测日期"},
                {"CastDate","成孔(槽)日期"},
                {"Stardard","检测标准"},
                {"DesignDepth","孔(槽)深(m)"},
                {"InspectDepth","检测深度(m)"},
                {"TopMarkDepth","孔(槽)顶标高(m)"},
                {"BottomMarkDepth","孔(槽)底标高(m)"},
                {"Shape","孔(槽)型"},
                {"IntegrityLevel","完整性类别"},
                {"InstrumentModel","仪器型号"},

                //成孔(槽)-综合评价
                {"MaxDepth","实测孔(槽)深(m)"},
                {"MaxDiameter","最大孔(槽)径(mm)"},
                {"MinDiameter","最小孔(槽)径(mm)"},
                {"AvgDiameter","平均孔(槽)径(mm)"},
                {"DiameterRange","孔(槽)径范围(mm)"},
                {"Eccentricity","偏心距(mm)"},
                {"VerticalDegree","垂直度%"},
                {"SedimentThickness","沉渣厚度(cm)"},
                {"MudSurfeToPortHole","泥浆面至孔口标高(m)"},

                {"Tester","检测人员"},
                {"EntrustUnit","委托单位"},
                {"SupervisionUnit","监理单位"},
                {"ProjectSite","工程地点"},

                //批次汇总报告
                {"No", "序号"},
                {"TotalHolesNum", "总计孔(槽)数"},
                {"InspectHolesNum", "抽检数"},
                {"InspectPercent", "抽检占比"},
                {"QualifiedNum", "合格数"},
                {"QualifiedPercent", "合格占比"},
                {"UnQualifiedNum", "不合格数"},
                {"UnQualifiedPercent", "不合格占比"}
            };
        }

        /// <summary>
        /// The order must match the slots filled by InitializedCountParaValueList, because
        /// IndexOfCountParaList returns positions in this list.
        /// </summary>
        public static List<string> CountParaNameList()
        {
            List<string> list = new List<string>()
            {
                "TotalHolesNum","InspectHolesNum","InspectPercent","QualifiedNum",
                "QualifiedPercent","UnQualifiedNum","UnQualifiedPercent"
            };
            return list;
        }

        /// <summary>
        /// Returns -1 for a null or empty list as well as for a name not in it.
        /// </summary>
        public static int IndexOfCountParaList(string strInnerParaName, List<string> countParaNameList)
        {
            if (null == countParaNameList || 0 >= countParaNameList.Count)
            {
                return -1;
            }
            return countParaNameList.IndexOf(strInnerParaName);
        }

        /// <summary>
        /// Appends seven int values, one per count name in list order; the inspect percent starts
        /// at 100 and all others at 0. A list that already holds items gets these after them, which
        /// shifts every slot.
        /// </summary>
        public static void InitializedCountParaValueList(List<object> countParaValue)
        {
            if (null == countParaValue)
            {
                countParaValue = new List<object>();
            }
            int value = 0;
            countParaValue.Add(value);  //TotalHolesNum
            countParaValue.Add(value);  //InspectHolesNum
            value = 100;  
            countParaValue.Add(value);  //InspectPercent
            value = 0;
            countParaValue.Add(value);  //QualifiedNum
            countParaValue.Add(value);  //QualifiedPercent
            countParaValue.Add(value);  //UnQualifiedNum
            countParaValue.Add(value);  //UnQualifiedPercent
        }

        /// <summary>
        /// Adds one to the inspected count in slot 1. The integrity level is converted from a Roman
        /// numeral: level 2 or lower adds one qualified file in slot 3, anything higher adds one
        /// unqualified file in slot 5. Slots 0 and 2 are not touched here. The method expects the
        /// seven-slot int layout.
        /// </summary>
        public static void UpdateCountInfoBookMarkValue(List<object> countParaValue,
            myAppFile tmpFile)
        {
            countParaValue[1] = (int)countParaValue[1] + 1;
            int nLevel = ShareElement.RomanToDec(tmpFile.Analysizeres.IntegrityLevel);
            if (2 >= nLevel)
            {
                countParaValue[3] = (int)countParaValue[3] + 1;
            }
            else
            {
                countParaValue[5] = (int)countParaValue[5] + 1;
            }
            // Guards the division below against a zero or negative inspected count.
            if (0 >= (int)countParaValue[1])
            {
                return;
            }
            // Rounds half up. With 3 inspected and 2 qualified, 2*100.0/3+0.5 is 67.17, which
            // gives 67, and the unqualified percent becomes 100-67 = 33, so the two percents
            // always sum to 100.
            countParaValue[4] = (int)((int)countParaValue[3] * 100.0 /(int)countParaValue[1] + 0.5);
            countParaValue[6] = 100 - (int)countParaValue[4];
        }
    }
}
