/*
 * Base class for report builders. It keeps the carrier type and the source file or file list, and
 * it manages the temporary image directory under App.TempPath. PrepareData and PrepareListData
 * store their input, create the image directory or empty it if it already exists, record the
 * carrier type and always return true. The exporters call the static EmptyImageDirectory again
 * after writing. Dispose follows the finalizer pattern, but Dispose(bool) only records isDisposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using GarroRa.Model.Report;

namespace GarroRa
{
    public class ReportBuilder : IDisposable
    {
        /// <summary>
        /// Defaults to ExportToWord until a Prepare method sets it.
        /// </summary>
        protected ReportCarrierTypes _reportCarrierType = ReportCarrierTypes.ExportToWord;
        protected myAppFile _appFileTmp;
        protected List<myAppFile> _lstFileTmp;

        private bool isDisposed = false;

        public ReportBuilder()
        {
        }

        public virtual bool PrepareData(ReportCarrierTypes carrierType, myAppFile objAppFile)
        {
            _appFileTmp = objAppFile;

            //插入图片后，会临时产生图片文件，临时目录，项目结束时，清空该目录
            string strImgPath = ImageTempDirectory;
            if (!Directory.Exists(strImgPath))
            {
                Directory.CreateDirectory(strImgPath);
            }
            else
            {
                EmptyImageDirectory();
            }

            _reportCarrierType = carrierType;

            return true;
        }

        public virtual bool PrepareListData(ReportCarrierTypes carrierType, List<myAppFile> lstObjAppFile)
        {
            _lstFileTmp = lstObjAppFile;

            //插入图片后，会临时产生图片文件，临时目录，项目结束时，清空该目录
            string strImgPath = ImageTempDirectory;
            if (!Directory.Exists(strImgPath))
            {
                Directory.CreateDirectory(strImgPath);
            }
            else
            {
                EmptyImageDirectory();
            }

            _reportCarrierType = carrierType;

            return true;
        }

        /// <summary>
        /// Joins the temporary image directory and strName. For example, "a.png" gives
        /// TempPath\Image\a.png.
        /// </summary>
        public static string GenerateImageFilePath(string strName)
        {
            return ImageTempDirectory + "\\" + strName;
        }

        public static string ImageTempDirectory
        {
            get { return App.TempPath + "\\Image"; }
        }

        public static void EmptyImageDirectory()
        {
            ShareElement.EmptyDirectory(ImageTempDirectory);
        }
        #region IDispose接口函数
        ~ReportBuilder()
        {
            Dispose(false);
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets isDisposed whether the call comes from Dispose or from the finalizer.
        /// </summary>
        protected void Dispose(bool Disposing)
        {
            if (!isDisposed)
            {
            }
            isDisposed = true;
        }
        #endregion IDispose接口函数
    }
}
