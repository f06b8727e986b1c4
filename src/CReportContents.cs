/*
 * Builds the text of the report's parameter and statistics tables. ReportParameterDictionary gives
 * 28 localized parameter names keyed 0 to 27. ReportValueDictionary gives an open file's values
 * under the same keys, plus key 28. CountTableCellValues copies selected value entries into a
 * two-row caption/value grid whose columns depend on the build version, the language and whether
 * sediment thickness is printed. TrimLengthUnit, IsParaNameSimilar and FindValueIndex match a
 * given parameter name to a key even when it differs by a unit suffix or a few words.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroRa
{
    /// <summary>
    /// 报告静态内容接口
    /// </summary>
    public class CReportContents
    {
        /// <summary>
        /// 统计表格内容
        /// </summary>
        /// <param name="appFile"></param>
        /// <param name="arrCellValues"></param>
        public static void CountTableCellValues(myAppFile appFile, string[,] arrCellValues)
        {
            // Nothing is written unless a file is open; arrCellValues needs at least two rows and
            // eight columns, with row 0 for captions and row 1 for values.
            if (appFile == null || !appFile.IsOpenFile)
            {
                return;
            }
            string xmetaKey = "CReportContents.StatisticalHeader";
            // The Indonesian build uses fixed English captions and always fills all eight columns.
            if (myAppVersionInfo.AppVersionType == myAppVersionInfo.eVersionType.VER_INDONESIA)
            {
                arrCellValues[0, 0] = "Design Depth";
                arrCellValues[0, 1] = "Test Depth";
                arrCellValues[0, 2] = "Design Diameter";
                arrCellValues[0, 3] = "Maximum Diameter";
                arrCellValues[0, 4] = "Minimum Diameter";
                arrCellValues[0, 5] = "Average Diameter";
                arrCellValues[0, 6] = "Max offset";
                arrCellValues[0, 7] = "Verticality";
            }
            else
            {

                // c0 is the output column and i the caption resource index; skipping i = 6 when
                // sediment is not printed drops the seventh caption, so the eighth lands in column
                // 6 and only seven columns are filled.
                int c0 = 0;
                for (int i = 0; i < 8; i++)
                {
                    if (i == 6 && !App.PrintContentInfo.IsPrintSedimentThickness)
                    {
                        continue;
                    }
                    string resKey = xmetaKey + (i + 1).ToString();
                    // With sediment printed, column 6 of an English Singapore build is captioned
                    // as eccentricity instead of taking its resource text.
                    if (App.PrintContentInfo.IsPrintSedimentThickness && 6 == c0 && App.AppLanguage == ELanguage.English
                        && myAppVersionInfo.AppVersionType == myAppVersionInfo.eVersionType.VER_SINGAPORE)
                    {
                        arrCellValues[0, c0] = "Eccentricity(mm)";
                    }
                    else
                    {
                        arrCellValues[0, c0] = CLanguageHelper.FromResourceDictionary(resKey);
                    }
                    c0++;
                }
            }

            Dictionary<int, string> valueDssetionary = ReportValueDictionary(appFile);

            if (myAppVersionInfo.AppVersionType == myAppVersionInfo.eVersionType.VER_INDONESIA)
            {
                arrCellValues[1, 0] = valueDssetionary[8] + "m";
                arrCellValues[1, 1] = valueDssetionary[15] + "m";
                arrCellValues[1, 2] = valueDssetionary[3] + "mm";
                arrCellValues[1, 3] = valueDssetionary[16] + "mm";
                arrCellValues[1, 4] = valueDssetionary[17] + "mm";
                arrCellValues[1, 5] = valueDssetionary[18] + "mm";
                // The eccentricity text is parsed, divided by 10 and shown with cm, so "25.00"
                // becomes "2.50cm"; column 7 shows the 1:n verticality text from key 28.
                arrCellValues[1, 6] = (Convert.ToSingle(valueDssetionary[19]) / 10).ToString("0.00") + "cm";
                arrCellValues[1, 7] = valueDssetionary[28];
            }
            else
            {
                arrCellValues[1, 0] = valueDssetionary[8];
                arrCellValues[1, 1] = valueDssetionary[15];
                arrCellValues[1, 2] = valueDssetionary[3];
                arrCellValues[1, 3] = valueDssetionary[16];
                arrCellValues[1, 4] = valueDssetionary[17];
                arrCellValues[1, 5] = valueDssetionary[18];
                // With sediment printed, column 6 holds eccentricity (English Singapore) or
                // sediment thickness, and column 7 holds verticality; without it, verticality
                // moves to column 6 and column 7 is not written.
                if (App.PrintContentInfo.IsPrintSedimentThickness)
                {
                    bool flag = App.AppLanguage == ELanguage.English
                               && myAppVersionInfo.AppVersionType == myAppVersionInfo.eVersionType.VER_SINGAPORE;
                    arrCellValues[1, 6] = flag ?
                        valueDssetionary[19] : valueDssetionary[21];
                    {
                        arrCellValues[1, 7] = valueDssetionary[20];
                    }
                }
                else
                {
                    arrCellValues[1, 6] = valueDssetionary[20];
                }
            }
        }

        //参数名称表
        public static Dictionary<int, string> ReportParameterDictionary()
        {
            Dictionary<int, string> dictionaryPara = new Dictionary<int, string>();
            string strKey2 = "CReportContents.ReportHeader";
            // Keys 0 to 27 take the texts of the resources ReportHeader1 to ReportHeader28.
            for (int i = 0; i < 28; i++)
            {
                string strText = CLanguageHelper.FromResourceDictionary(strKey2 + (i + 1).ToString());
                dictionaryPara.Add(i, strText);
            }
            return dictionaryPara;
        }

        //显示值
        public static Dictionary<int, string> ReportValueDictionary(myAppFile appFile)
        {
            Dictionary<int, string> dictionaryValue = new Dictionary<int, string>();
            // Without a file, only keys 0 to 27 are present, each holding "/".
            if (appFile == null)
            {
                for (int mi = 0; mi < 28; mi++)
                {
                    dictionaryValue.Add(mi, "/");
                }
                return dictionaryValue;
            }

            dictionaryValue.Add(0, appFile.ProjectInfoParameter.ProName);
            dictionaryValue.Add(1, appFile.ProjectInfoParameter.DetectUnit);
            dictionaryValue.Add(2, appFile.ProjectInfoParameter.Holenum);
            dictionaryValue.Add(3, appFile.Experimentpara.HoleDiameter.ToString("0"));
            dictionaryValue.Add(4, appFile.Analysizeres.DesignStrength);
            string strTxtDetectTime = appFile.ProjectInfoParameter.DetectDate;       //临时对应检测日期时间  
            // Every build except Shenyang appends the detection time to the date.
            if (myAppVersionInfo.AppVersionType != myAppVersionInfo.eVersionType.VER_SHENYANG)
            {
                strTxtDetectTime = strTxtDetectTime + " " + appFile.ProjectInfoParameter.DetectTime;
            }
            dictionaryValue.Add(5, strTxtDetectTime);
            dictionaryValue.Add(6, appFile.Analysizeres.CastDate);
            dictionaryValue.Add(7, appFile.Experimentpara.TestStandard);
            dictionaryValue.Add(8, appFile.Experimentpara.OriginDeep.ToString("0.00"));
            dictionaryValue.Add(9, appFile.Analysizeres.HoleCrestEleva.ToString("0.00"));
            dictionaryValue.Add(10, appFile.Analysizeres.HoleBottomEleva.ToString("0.00"));
            dictionaryValue.Add(11, appFile.Analysizeres.HoleShape);
            dictionaryValue.Add(12, appFile.Analysizeres.IntegrityLevel);
            dictionaryValue.Add(13, appFile.APTFileHeader.machinetype);
            dictionaryValue.Add(14, appFile.Analysizeres.TestLength.ToString("0.00"));
            dictionaryValue.Add(15, appFile.MaxDepth.ToString("0.00"));
            dictionaryValue.Add(16, appFile.Analysizeres.MaxRadius.ToString("0"));
            dictionaryValue.Add(17, appFile.Analysizeres.MinRadius.ToString("0"));
            dictionaryValue.Add(18, appFile.Analysizeres.AvgRadius.ToString("0"));
            dictionaryValue.Add(19, appFile.Analysizeres.Eccentricity.ToString("0.00"));
            float fVerticalDegree = appFile.Analysizeres.VerticalDegree;
            dictionaryValue.Add(20, fVerticalDegree.ToString("0.00"));
            // Key 28 combines a ratio and the percentage: 0.30 gives 100/0.3 ≈ 333.3, rounded up
            // to "1:334(0.30%)".
            string value28 = fVerticalDegree == 0 ? "/" : "1:" + ((int)Math.Ceiling(100f / fVerticalDegree)).ToString();
            dictionaryValue.Add(28, String.Format("{0}({1}%)", value28, fVerticalDegree.ToString("0.00")));
            dictionaryValue.Add(21, appFile.Analysizeres.SedimentThickness.ToString("0.00"));
            // Key 22 is the radius range with no decimals, for example "780~820".
            string strTxtPipeRange = String.Format("{0:F0}~{1:F0}",
                        appFile.Analysizeres.MinRadius,
                        appFile.Analysizeres.MaxRadius);
            dictionaryValue.Add(22, strTxtPipeRange);
            dictionaryValue.Add(23, appFile.ProjectInfoParameter.DetectPerson);
            dictionaryValue.Add(24, appFile.Analysizeres.EntrustUnit);
            dictionaryValue.Add(25, appFile.Analysizeres.SupervisionUnit);
            string value26 = appFile.Analysizeres.MudSurfaceToPortHole.ToString("0.00");
            dictionaryValue.Add(26, value26);
            dictionaryValue.Add(27, appFile.Analysizeres.ProjectSite);

            return dictionaryValue;
        }
        /// <summary>
        /// 裁剪单位
        /// </summary>
        /// <param name="strParaName"></param>
        /// <returns></returns>
        public static string TrimUnit(string strParaName)
        {
            return TrimLengthUnit(strParaName);
        }

        public static string TrimLengthUnit(string strText)
        {
            // Only the first suffix in list order that ends the text is removed, and only once, so
            // "Depth(m)" becomes "Depth".
            string[] arrUnits = { "mm", "(mm)", "（mm）",
                "m", "(m)", "（m）", "%"
                              };
            for (int i = 0; i < arrUnits.Length; i++)
            {
                if (strText.EndsWith(arrUnits[i]))
                {
                    return strText.Substring(0, strText.Length - arrUnits[i].Length);
                }
            }
            return strText;
        }

        /// <summary>
        /// 参数名称相似
        /// </summary>
        /// <param name="strSrc"></param>
        /// <param name="strDst"></param>
        /// <returns></returns>
        public static bool IsParaNameSimilar(string strSrc, string strDst)
        {
            // Null on either side is never similar; any language other than Chinese only compares
            // the names after removing "(Trench)".
            if (strSrc == null || strDst == null)
            {
                return false;
            }
            if (App.AppLanguage != ELanguage.Chinese)
            {
                return IsParaNameSimilarForEnglish(strSrc, strDst);
            }
            // Two fixed pairs are matched before the units are trimmed.
            if (strSrc == "检测单位" && strDst == "检测")
            {
                return true;
            }
            if (strSrc == "仪器型号" && strDst == "仪器")
            {
                return true;
            }
            strSrc = TrimUnit(strSrc);
            strDst = TrimUnit(strDst);
            // Containment runs one way: strSrc must appear inside strDst, and an empty strSrc
            // after trimming matches any strDst.
            if (strDst.Contains(strSrc)) return true;
            if (strSrc == "检测标准" && strDst == "规范")
            {
                return true;
            }
            if (strSrc == "设计强度" && strDst == "砼等级")
            {
                return true;
            }

            // The remaining checks compare the names exactly after removing "(槽)", and then again
            // after also removing "设计".
            string strSrcA = strSrc.Replace("(槽)", "");
            string strDstB = strDst.Replace("(槽)", "");
            if (strSrcA == strDstB)
            {
                return true;
            }
            if (("检测" + strSrcA) == ("实测" + strDstB))
            {
                return true;
            }

            strSrcA = strSrcA.Replace("设计", "");
            strDstB = strDstB.Replace("设计", "");
            if (strSrcA == strDstB)
            {
                return true;
            }
            return false;
        }

        private static bool IsParaNameSimilarForEnglish(string strSrc, string strDst)
        {
            string strSrcA = strSrc.Replace("(Trench)", "");
            string strDstB = strDst.Replace("(Trench)", "");
            if (strSrcA == strDstB)
            {
                return true;
            }
            return false;
        }

        public static int FindValueIndex(string strParaName, Dictionary<int, string> dictionaryPara)
        {
            if (dictionaryPara.Count == 0)
            {
                return -1;
            }

            // Key 0 is tested first because FirstOrDefault returns key 0 when nothing matches, so
            // the exact-text check below treats 0 as no match and could not report it.
            if (strParaName == dictionaryPara[0])
            {
                return 0;
            }
            // An exact text match wins over a similar one; the similarity check passes the
            // dictionary text as strSrc and the searched name as strDst.
            int iIndex = dictionaryPara.FirstOrDefault(
                para => para.Value == strParaName).Key;
            if (0 < iIndex)
            {
                return iIndex;
            }
            iIndex = dictionaryPara.Where(
                para => IsParaNameSimilar(para.Value, strParaName)).Select(para => para.Key).DefaultIfEmpty(-1).First();
            if (0 <= iIndex)
            {
                return iIndex;
            }
            return -1;
        }
    }
}
