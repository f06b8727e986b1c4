/*
 * Custom report menu entries are kept in step with the subfolders of App.CustomReportDirectory,
 * where each subfolder name becomes a menu entry that runs CustomCommands.CustomReportExport with
 * that name as its parameter. QueryCustomMenu and QueryDotTemplateInfo list the top-level
 * subfolders, MenuItemNameIsExists checks a name against them, and DelCustomMenu removes a menu
 * entry by its header before emptying the folder of the same name. No state is held between calls;
 * each call reads the directory on disk again.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

namespace GarroRa.Control.Report
{
    public class CCustomReportMenuItemManager
    {
        /// <summary>
        /// 增加菜单项
        /// </summary>
        public static bool AddNewCustomMenu(MenuItem menuItem, string strMenuName)
        {
            if (null == menuItem)
            {
                return false;
            }

            MenuItem newItem = new MenuItem
            {
                Header = strMenuName,
                Command = CustomCommands.CustomReportExport,
                CommandParameter = strMenuName,
            };

            // ItemCollection.Add returns the index of the new item, so only a returned -1 is
            // treated as failure.
            if (-1 == menuItem.Items.Add(newItem))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询菜单项，并添加到指定的菜单 上
        /// </summary>
        public static bool QueryCustomMenu(MenuItem menuItem)
        {
            if (null == menuItem)
            {
                return false;
            }

            string strCustomReportDir = App.CustomReportDirectory;
            if (!Directory.Exists(strCustomReportDir))
            {
                return false;
            }

            DirectoryInfo dirInfo = new DirectoryInfo(strCustomReportDir);
            DirectoryInfo[] lstDirInfo = dirInfo.GetDirectories();

            // One entry is added per subfolder, in the order GetDirectories returns them. Nothing
            // checks for entries already on the menu, so calling this twice on the same menu adds
            // each name twice. A failed add is ignored and the method still returns true.
            foreach (DirectoryInfo info in lstDirInfo)
            {                
                string newMenuItem = info.Name;
                AddNewCustomMenu(menuItem, newMenuItem);
            }

            return true;
        }

        /// <summary>
        /// 從配置文件查詢报告模板信息
        /// </summary>
        public static bool QueryDotTemplateInfo(List<sDotTemplateInfo> lstDotTemplateInfos)
        {
            if (null == lstDotTemplateInfos)
            {
                return false;
            }
            // The list is cleared before the directory check, so a missing directory leaves the
            // list empty and returns false.
            lstDotTemplateInfos.Clear();

            string strCustomReportDir = App.CustomReportDirectory;
            if (!Directory.Exists(strCustomReportDir))
            {
                return false;
            }

            DirectoryInfo dirInfo = new DirectoryInfo(strCustomReportDir);
            DirectoryInfo[] lstDirInfo = dirInfo.GetDirectories();

            foreach (DirectoryInfo info in lstDirInfo)
            {
                // For example, a folder "A" holding "x.dot" gives strMenuItemName "A" and
                // strDotTemplatePath "x.dot", which is a file name and not a full path. A folder
                // with no .dot file gives "".
                lstDotTemplateInfos.Add(
                    new sDotTemplateInfo
                    {
                        strDotTemplatePath = QueryDotTemplateName(info.FullName),
                        strMenuItemName = info.Name,
                        strRemark = ""
                    });
            }
            return true;
        }

        public static bool MenuItemNameIsExists(string strMenuItemName)
        {
            string strCustomReportDir = App.CustomReportDirectory;
            if (!Directory.Exists(strCustomReportDir))
            {
                return false;
            }
            DirectoryInfo dirInfo = new DirectoryInfo(strCustomReportDir);
            DirectoryInfo[] lstDirInfo = dirInfo.GetDirectories();

            foreach (DirectoryInfo info in lstDirInfo)
            {
                // The comparison is an ordinal, case-sensitive string match. A null name never
                // matches, and a missing directory also yields false.
                if (strMenuItemName == info.Name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 删除菜单
        /// </summary>
        public static bool DelCustomMenu(MenuItem menuItem, string strDelMenuName)
        {
            if (null == menuItem || 0 >= menuItem.Items.Count)
            {
                return false;
            }

            // The lookup is by header text, and the first match wins.
            int nIndex = IndexOf(menuItem, strDelMenuName);
            if (-1 == nIndex)
            {
                return false;
            }

            // The menu entry is removed before the disk is touched, so the method returns true
            // even when the report directory no longer exists.
            menuItem.Items.RemoveAt(nIndex);

            string strCustomReportDir = App.CustomReportDirectory;
            if (!Directory.Exists(strCustomReportDir))
            {
                return true;
            }
            // The folder path is built by joining the report directory and the menu name with a
            // backslash.
            string customDir = strCustomReportDir + @"\" + strDelMenuName;
            ShareElement.EmptyDirectory(@customDir, true);
            return true;
        }

        private static int IndexOf(MenuItem menuItem, string strMenuItemName)
        {
            if (null == menuItem || 0 >= menuItem.Items.Count)
            {
                return -1;
            }

            // The index counts only children that are MenuItems. A header that is not a string
            // never matches.
            int nIndex = 0;
            foreach (object objItem in menuItem.Items)
            {
                MenuItem target = objItem as MenuItem;
                if (null != target)
                {
                    if (target.Header as string == strMenuItemName)
                    {
                        return nIndex;
                    }
                    ++nIndex;
                }
            }
            return -1;
        }

        private static string QueryDotTemplateName(string strCustomReportDir)
        {
            if (!Directory.Exists(strCustomReportDir))
            {
                return "";
            }

            DirectoryInfo dirInfo = new DirectoryInfo(strCustomReportDir);
            // Only the top level of the folder is searched. When there are several .dot files the
            // first one returned is used, and GetFiles does not guarantee any order.
            FileInfo[] lstInfoDotTemplates = dirInfo.GetFiles("*.dot", SearchOption.TopDirectoryOnly);
            if (0 == lstInfoDotTemplates.Length)
            {
                return "";
            }

            string strDotTemplateName = lstInfoDotTemplates[0].Name;
            lstInfoDotTemplates = null;
            return strDotTemplateName;
        }
    }
}
