/*
 * Static helpers around the Microsoft.Win32 open and save dialogs, a save-path helper that picks
 * another name when the target is in use, and lookups of application resources by key.
 * GetOpenFilePath reduces the list result of GetOpenFilePathList to one path. CheckSaveFilePath
 * relies on the status codes of FileStatus.FileIsOpen.
 */
using System;
using Microsoft.Win32;
using System.Windows;


namespace GarroRa
{
    public class FileDialogHelper
    {
        /// <summary>
        /// Returns the chosen paths when the dialog returns true. On cancel or close it returns
        /// null. Only existing files can be picked because CheckFileExists is set.
        /// </summary>
        public static string[] GetOpenFilePathList(string strCaption, string strFilter,
            string strDefaultExt, bool bMultiSelect = false)
        {
            OpenFileDialog fileDialog = new OpenFileDialog()
            {

                Title = strCaption,
                Filter = strFilter,
                FileName = string.Empty,
                FilterIndex = 1, //文件类型
                RestoreDirectory = true,
                DefaultExt = strDefaultExt,
                CheckFileExists = true,
                CheckPathExists = false,
                Multiselect = bMultiSelect,
            };
            bool? IsDialogStatus = fileDialog.ShowDialog();
            if (true == IsDialogStatus)
            {
                return fileDialog.FileNames;
            }

            return null;
        }

        /// <summary>
        /// Single selection only. Returns an empty string when nothing was chosen.
        /// </summary>
        public static string GetOpenFilePath(string strCaption, string strFilter, string strDefaultExt)
        {
            string[] PathList = GetOpenFilePathList(strCaption, strFilter, strDefaultExt);
            if ((null == PathList) || (0 == PathList.Length))
            {
                return "";
            }
            else
            {
                return PathList[0];
            }
        }

        /// <summary>
        /// Returns the chosen path, or an empty string when the dialog was cancelled.
        /// </summary>
        public static string GetSaveFilePath(string strCaption, string strFilter, string strInitialDirectory,
            string strFileName, string strDefaultExt)
        {
            SaveFileDialog saveDig = new SaveFileDialog()
            {
                Title = strCaption,
                Filter = strFilter,
                DefaultExt = strDefaultExt,
                ValidateNames = true,
                RestoreDirectory = false,
                FileName = strFileName,
                InitialDirectory = strInitialDirectory
            };

            bool? IsDialogStatus = saveDig.ShowDialog();
            if (true == IsDialogStatus)
            {
                return saveDig.FileName;
            }
            return "";
        }

        /// <summary>
        /// Tries dir\name.ext first, then name_0.ext up to name_9.ext, for as long as FileIsOpen
        /// returns 1. If all of them return 1, a message naming the first path is shown and an
        /// empty string is returned. Status 0 deletes the file at the chosen path before returning
        /// it. Any other status returns the path unchanged.
        /// </summary>
        public static string CheckSaveFilePath(string strDir, string strFileName, string strSuffix)
        {
            int nCount = 0;  //给文件添加后缀，添加到该数
            int nMax = 10;  //给文件添加后缀，添加到该数  

            // Leading dots are trimmed so that "pdf", ".pdf" and "..pdf" all give ".pdf". A null
            // or empty suffix adds no extension.
            string strExt = string.IsNullOrEmpty(strSuffix) ? "" : "." + strSuffix.TrimStart('.');
            string strFullPath = strDir + "\\" + strFileName + strExt;
            int nStatus = FileStatus.FileIsOpen(strFullPath);  //判断文件是否存在及是否打开
            while ((1 == nStatus) && (nCount < nMax))
            {
                strFullPath = strDir + "\\" + strFileName + string.Format("_{0}{1}", nCount++, strExt);
                nStatus = FileStatus.FileIsOpen(strFullPath);
            }

            if (1 == nStatus)  //重命名，文件均被占用
            {
                strFullPath = strDir + "\\" + strFileName + strExt;
                string strMsg = CLanguageHelper.FromResourceDictionary("MessageBox.FileOpened");
                ShareElement.ShowPromptMessage(strFullPath + strMsg);
                return "";
            }
            else if (0 == nStatus)
            {
                System.IO.File.Delete(strFullPath);
            }

            return strFullPath;
        }

    }

    public class CLanguageHelper
    {
        /// <summary>
        /// FindResource throws when the key is not found, so the empty-string result is returned
        /// only for a resource whose value is null.
        /// </summary>
        public static string FromResourceDictionary(string strKey)
        {
            Object obj = Application.Current.FindResource(strKey);
            if (null != obj)
            {
                return obj.ToString();
            }

            return "";
        }

        public static double FromDigitalDictionary(string strKey)
        {
            Object obj = Application.Current.FindResource(strKey);
            if (null != obj)
            {
                // The resource must be a boxed double, or the unboxing cast throws.
                double dtmp = (double)(obj);
                return dtmp;
            }
            return 0;
        }

    }
}
