/*
 * Mirrors one folder tree into another, copying only files that are missing at the target or that
 * differ from it. Both methods walk the source folder's files first, then recurse into each
 * subfolder, creating any that are absent. checkFileDate decides by last-write time and copies
 * through the Win32 CopyFile import. CheckNewFileByFolder compares the values GetMD5HashFromFile
 * returns and copies with File.Copy.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;

namespace UpdateARXByCopy
{
    public partial class CheckNeedCopyFile
    {
        /// <summary>
        /// Both callers pass false for failIfExists, so an existing target is overwritten.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CopyFile", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool CopyFile(
            string src,
            string dst,
            bool failIfExists
            );

        /// <summary>
        /// 更新文件，根据文件生成时间来判断是否要更新该文件；
        /// </summary>
        /// <param name="installPath">安装的文件夹</param>
        /// <param name="bundlePath">Bundle内的文件夹</param>
        public bool checkFileDate(string installPath, string bundlePath)
        {
            foreach (var item in Directory.EnumerateFiles(bundlePath))
            {
                // The match is tested on the whole path, not only the file name.
                if (item.Contains("description.xml"))
                { continue; }
                // The kept tail starts at the last separator and includes it, so C:\b\x.dll with
                // installPath C:\i gives C:\i\x.dll.
                var targetFile = installPath + item.Substring(item.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar }));
                if (File.Exists(targetFile))
                {
                    DateTime date1 = File.GetLastWriteTime(item);
                    DateTime date2 = File.GetLastWriteTime(targetFile);
                    // Copies only when the bundle file was written strictly later; an equal or
                    // older time leaves the installed file alone.
                    if (date1 > date2)
                    {
                        CopyFile(item, targetFile, false);
                    }
                }
                else
                {
                    CopyFile(item, targetFile, false);
                }

            }
            foreach (var item in Directory.EnumerateDirectories(bundlePath))
            {
                var workingFolder = installPath + item.Substring(item.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar }));
                if (!Directory.Exists(workingFolder))
                {
                    Directory.CreateDirectory(workingFolder);//我一般都习惯用绝对的路径，不过这里只要文件名，相对路径也可以试试看
                }
                // The new installPath already names the matching subfolder, so nested files land
                // at the same depth.
                checkFileDate(workingFolder, item);
            }
            // Returns true whenever the walk finishes without an exception.
            return true;
        }

        /// <summary>
        /// 根据Hash校验来比较文件夹中每个文件是否是一致的。
        /// 如果两个文件相同则返回True，如果不同则拷贝覆盖到目标文件夹（根目录与bundle的位置）
        /// </summary>
        public bool CheckNewFileByFolder(string fromFolder, string toFolder)
        {
            foreach (var item in Directory.EnumerateFiles(fromFolder))
            {
                if (item.Contains("description.xml"))
                { continue; }
                var targetFile = toFolder + item.Substring(item.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar }));
                if (File.Exists(targetFile))
                {
                    var hashItem = GetMD5HashFromFile(item);
                    var hashTarget = GetMD5HashFromFile(targetFile);

                    // Overwrites the target only when the two values differ, so matching files are
                    // not rewritten.
                    if(!hashItem.Equals(hashTarget))
                    {
                        File.Copy(item, targetFile, true);
                    }
                }
                else
                {
                    File.Copy(item, targetFile, false);
                }

            }
            foreach (var item in Directory.EnumerateDirectories(fromFolder))
            {
                var workingFolder = toFolder + item.Substring(item.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar }));
                if (!Directory.Exists(workingFolder))
                {
                    Directory.CreateDirectory(workingFolder);//我一般都习惯用绝对的路径，不过这里只要文件名，相对路径也可以试试看
                }
                // Unlike checkFileDate, the source folder comes first here.
                CheckNewFileByFolder(item, workingFolder);
            }
            return true;
        }
    }
}
