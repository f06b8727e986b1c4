/*
 * Tells whether a file exists and whether another program holds it open: 1 when it exists and
 * cannot be opened for exclusive read/write (in use, or read-only), 0 when it exists and is free, -1 when it
 * does not exist. FileDialogHelper.CheckSaveFilePath tries other names while the answer is 1 and
 * deletes the file when it is 0.
 */
using System.IO;

namespace GarroRa
{
    public class FileStatus
    {
        /// <summary>
        /// 判断文件是否存在及是否打开：1 已被占用，0 存在且未被占用，-1 不存在
        /// </summary>
        public static int FileIsOpen(string path)
        {
            if (!File.Exists(path))
            {
                return -1;
            }

            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return 0;
            }
            catch (IOException)
            {
                return 1;
            }
            catch (System.UnauthorizedAccessException)
            {
                return 1;   // 只读或无权限，同样不能覆盖
            }
        }
    }
}
