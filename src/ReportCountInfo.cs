/*
 * Builds a list of per-hole cross-section summaries for a report, either from the AQO/AQD files in
 * a folder or from a given list of file paths. One myAppFile instance is reopened for each file.
 * Its depth, design and project values plus diameter, eccentricity and verticality figures are
 * copied into an sCrossSectionInfo, and the list is exposed through CrossSectionInfoLst. Each
 * CalculateCountInfo overload starts a fresh list and sets it to null when nothing was added, so
 * callers must check for null; Release only empties it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GarroRa
{
    /// <summary>
    /// The folder path leaves SedimentThickness at its default 0, and both paths put the detection
    /// date into perfusionDate as well as TestDate.
    /// </summary>
    public struct sCrossSectionInfo
    {
        //最大直径
        public double maxDiameter { set; get; }
        //最小直径
        public double minDiameter { set; get; }
        //平均直径
        public double avgDiameter { set; get; }
        //最大偏心率
        public double maxEccentricity { set; get; }
        //沉渣厚度
        public double SedimentThickness { set; get; }
        //最大塌孔高度
        public double maxVerticalDegree { set; get; }
        //起始孔深
        public float originDeepth { set; get; }
        //设计孔深
        public float designDeepth { set; get; }
        //设计孔径
        public int designDiameter { set; get; }
        //灌注时间
        public string perfusionDate { set; get; }
        //测试时间
        public string TestDate { set; get; }
        //孔号
        public string boltNumber { set;get;}
    }

    public class ReportCountInfo
    {
        //文件路径||检测信息结构体
        private List<sCrossSectionInfo> _crossectioninfolst;

        public ReportCountInfo()
        {
        }

        /// <summary>
        /// 释放统计列表
        /// </summary>
        public void Release()
        {
            if (CrossSectionInfoLst != null)
            {
                CrossSectionInfoLst.Clear();
            }
        }

        /// <summary>
        /// 根据文件夹路径计算检测结果统计信息
        /// </summary>
        /// <param name="folderFullName">文件夹路径</param>
        /// <returns></returns>
        public int CalculateCountInfo(string folderFullName)
        {
            // A new list is created on each call, so earlier results are discarded rather than
            // appended to.
            _crossectioninfolst = new List<sCrossSectionInfo>();
            // Calculate adds entries to _crossectioninfolst itself, which here is the same list
            // passed as Lst.
            int count = Calculate(folderFullName,ref _crossectioninfolst);
            if (count == 0)
            {
                CrossSectionInfoLst = null;
            }
            return count;
        }

        /// <summary>
        /// 计算某一文件夹下aqo与aqd的分析结果
        /// </summary>
        /// <param name="folderFullName">文件夹全名(不包括子文件夹)</param>
        /// <returns></returns>
        private int Calculate(string folderFullName,ref List<sCrossSectionInfo> Lst)
        {
            int count = 0;
            DirectoryInfo TheFolder = new DirectoryInfo(folderFullName);
            //遍历文件夹
            foreach (DirectoryInfo NextFolder in TheFolder.GetDirectories())
            {
                //递归调用
                if (string.IsNullOrEmpty(NextFolder.Name))
                {
                    count += Calculate(NextFolder.Name, ref Lst);
                }
            }
            int sum = 0;
            myAppFile file = new myAppFile();
            //遍历文件
            foreach (FileInfo NextFile in TheFolder.GetFiles())
            {
                string strfilename = NextFile.Name;
                // Only names longer than three characters are checked, and their last three
                // characters must match AQO, aqo, AQD or aqd exactly. For example, "P1.aqo" yields
                // "aqo" and is read, while "P1.Aqo" is skipped.
                if (strfilename.Length > 3)
                {
                    string strl = strfilename.Substring(strfilename.Length - 3, 3);
                    if (strl.CompareTo("AQO") == 0 || strl.CompareTo("aqo") == 0
                        || strl.CompareTo("AQD") == 0 || strl.CompareTo("aqd") == 0)//如果文件是aqo或aqd文件
                    {
                        // The same myAppFile is reopened for every match and closed once after the
                        // loop.
                        bool isopen = file.OpenFile(NextFile.FullName);
                        if (isopen)
                        {
                            CSampleCrossSectionInfo c = new CSampleCrossSectionInfo();
                            // GetCrossSectionInfo fills c, and only a true result adds an entry,
                            // so files that open but fail this step are not counted.
                            bool bsucess = file.GetCrossSectionInfo(c);
                            if (bsucess)
                            {
                                sCrossSectionInfo temp = new sCrossSectionInfo
                                {
                                    originDeepth = file.DepthByIndex(c.m_nEndIndex),
                                    designDeepth = file.Experimentpara.OriginDeep,
                                    designDiameter = file.Experimentpara.HoleDiameter,
                                    boltNumber = file.ProjectInfoParameter.Holenum,
                                    maxDiameter = c.m_dMaxDiameter,
                                    minDiameter = c.m_dMinDiameter,
                                    avgDiameter = c.m_dAvgDiameter,
                                    maxEccentricity =c.m_dMaxEccentricity,
                                    maxVerticalDegree = c.m_dMaxVerticalDegree,
                                    TestDate =file.ProjectInfoParameter.DetectDate,
                                    perfusionDate =file.ProjectInfoParameter.DetectDate
                                };
                                _crossectioninfolst.Add(temp);
                                count++;
                                sum++;
                            }
                            c = null;
                        }
                    }
                }
            }
            file.Close();
            // count covers entries added at this level plus those returned by recursive calls.
            return count;// 返回统计文件数目 
        }

        /// <summary>
        /// Reads each path in order and skips any that fail to open. The figures come from the
        /// file's stored analysis results, with no cross-section step.
        /// </summary>
        public int CalculateCountInfo(string[] FullNameLst)
        {
            _crossectioninfolst = new List<sCrossSectionInfo>();
            myAppFile file = new myAppFile();
            int n = 0;
            foreach (string fullname in FullNameLst)
            {
                bool isopen = file.OpenFile(fullname);
                if (isopen)
                {
                    sCrossSectionInfo temp = new sCrossSectionInfo
                    {
                        originDeepth = file.Experimentpara.Holedeep,
                        designDeepth = file.Experimentpara.OriginDeep,
                        designDiameter = file.Experimentpara.HoleDiameter,
                        boltNumber = file.ProjectInfoParameter.Holenum,
                        maxDiameter = file.Analysizeres.MaxRadius,
                        minDiameter = file.Analysizeres.MinRadius,
                        avgDiameter = file.Analysizeres.AvgRadius,
                        maxEccentricity = file.Analysizeres.Eccentricity,
                        SedimentThickness = file.Analysizeres.SedimentThickness,
                        maxVerticalDegree = file.Analysizeres.VerticalDegree,
                        TestDate = file.ProjectInfoParameter.DetectDate,
                        perfusionDate = file.ProjectInfoParameter.DetectDate
                    };
                    _crossectioninfolst.Add(temp);
                    n++;
                }
            }
            file.Close();
            // When no file opened, the list is replaced by null, as in the folder overload.
            if(n==0)
            {
                CrossSectionInfoLst = null;
            }
            return n;
        }


        #region property
        /// <summary>
        /// The list is null before any calculation and after one that found nothing; the setter
        /// lets callers replace it outright.
        /// </summary>
        public List<sCrossSectionInfo> CrossSectionInfoLst
        {
            get{ return _crossectioninfolst;}
            set{ _crossectioninfolst=value;}
        }
        #endregion
    }
}
