/*
 * Copies add-in files from an install folder into a bundle, replacing only files whose source is
 * newer. UpdateARXModules walks four fixed folders and then Support, all under Contents\Windows,
 * and stops at the first folder that reports false; PackageContents.xml goes last, to the bundle
 * root. CopyNewFileByFolder pairs files by name. Existing targets go to the two-argument
 * CopyNewFile, and missing ones are created with the Win32 CopyFile call. Failures are shown to
 * the user in message boxes.
 */
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System;

public class UpdateARXModule
{
    /// <summary>
    /// With failIfExists false, Win32 CopyFile overwrites an existing target; it reports failure by
    /// returning false, with the error code kept by SetLastError.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "CopyFile", CharSet = CharSet.Auto, SetLastError = true)]
    internal static extern bool CopyFile(string src, string dst, bool failIfExists);
    public void UpdateARXModules(string installPath, string bundlePath)
    {
        List<string> listFolderName = new List<string>();
        listFolderName.Add("CAD2010~2012_x32");
        listFolderName.Add("CAD2010~2012_x64");
        listFolderName.Add("CAD2013~2014_x32");
        listFolderName.Add("CAD2013~2014_x64");
        for (int i = 0; i < listFolderName.Count; i++)
        {
            //更新相应的文件夹
            if (!CopyNewFileByFolder(installPath + "\\" + listFolderName[i], bundlePath + "\\Contents\\Windows\\" + listFolderName[i]))
            {
                return;
            }
        }
        List<string> slistfolderName = new List<string>();
        slistfolderName.Add("Support");
        if (!CopyNewFileByFolder(installPath + "\\" + "Support", bundlePath + "\\Contents\\windows\\Support"))
        {
            return;
        }
        // The result is ignored because this is the final step.
        CopyNewFile(installPath + "\\" + "PackageContents.xml", bundlePath + "\\" + "PackageContents.xml");
    }

    public bool CopyNewFileByFolder(string fromFolder, string toFolder)
    {
        // Stays false for an empty source folder, which also makes UpdateARXModules stop early.
        bool isNew = false;
        if (!Directory.Exists(fromFolder))
        {
            MessageBox.Show("更新文件的来源文件夹：" + fromFolder + "不存在");
            return isNew;
        }
        if (!Directory.Exists(toFolder))
        {
            MessageBox.Show("更新文件的目标文件夹：" + toFolder + "不存在");
            return isNew;
        }

        string[] fromFiles = Directory.GetFiles(fromFolder);
        string[] toFiles = Directory.GetFiles(toFolder);

        foreach (string fromFile in fromFiles)
        {
            string toFile = null;
            string fromFileName = Path.GetFileName(fromFile);
            foreach (string f in toFiles)
            {
                string fig2 = Path.GetFileName(f);
                // Names are compared case-insensitively through ToLower.
                if (fromFileName.ToLower() == fig2.ToLower())
                {
                    toFile = f;
                    break;
                }
            }
            if (toFile != null)
            {
                if (CopyNewFile(fromFile, toFile))
                {
                    isNew = true;
                }
                else
                {
                    // The first failed copy abandons the remaining files of this folder.
                    isNew = false;
                    return isNew;
                }
            }
            else
            {
                // Built by replacing the lowercased folder prefix, so the new file's name comes
                // out lowercased: C:\Inst\A\Foo.DLL with fromFolder C:\Inst\A and toFolder D:\B
                // gives D:\B\foo.dll.
                string toFilePath = fromFile.ToLower().Replace(fromFolder.ToLower(), toFolder);
                try
                {
                    if (false == CopyFile(fromFile, toFilePath, false))
                    {
                        isNew = false;
                        MessageBox.Show("更新软件异常,可能的原因是CAD处于运行状态将插件文件锁定不允许更新或权限不够" + "\r\n解决办法：关闭CAD后，以管理员身份运行Revit完成示例建模软件自动升级。\r\n在Revit的桌面快捷方式上右键可以看到以管理员身份运行这个功能");
                        return isNew;
                    }
                    else
                        isNew = true;
                }
                catch (System.Exception e)
                {
                    MessageBox.Show("更新软件异常,可能的原因是CAD处于运行状态将插件文件锁定不允许更新或权限不够" + "\r\n解决办法：关闭CAD后，以管理员身份运行Revit完成示例建模软件自动升级。\r\n在Revit的桌面快捷方式上右键可以看到以管理员身份运行这个功能");
                    isNew = false;
                    return isNew;
                }
            }
        }
        return isNew;
    }

    /// <summary>
    /// Same rule as the two-argument overload, applied to folder plus file name, but it first
    /// requires both files to exist.
    /// </summary>
    public bool CopyNewFile(string fromFilePath, string toFilePath, string fileName)
    {
        bool isNew = false;
        if (!File.Exists(fromFilePath + "\\" + fileName))
        {
            MessageBox.Show("更新文件的来源文件：" + fromFilePath + "\\" + fileName + "不存在");
            return isNew;
        }
        if (!File.Exists(toFilePath + "\\" + fileName))
        {
            MessageBox.Show("更新文件的目标文件：" + toFilePath + "\\" + fileName + "不存在");
            return isNew;
        }

        DateTime fromTime = System.IO.File.GetLastWriteTime(fromFilePath + "\\" + fileName);
        DateTime toTime = System.IO.File.GetLastWriteTime(toFilePath + "\\" + fileName);

        // A source newer by five minutes or less is treated as up to date.
        if (fromTime > toTime + new System.TimeSpan(0, 5, 0))
        {
            try
            {
                if (false == CopyFile(fromFilePath + "\\" + fileName, toFilePath + "\\" + fileName, false))
                {
                    MessageBox.Show("更新软件异常,可能的原因是CAD处于运行状态将插件文件锁定不允许更新或权限不够" + "\r\n解决办法：关闭CAD后，以管理员身份运行Revit完成示例建模软件自动升级。\r\n在Revit的桌面快捷方式上右键可以看到以管理员身份运行这个功能");
                    isNew = false;
                }
                else
                    isNew = true;
            }
            catch (System.Exception e)
            {
                MessageBox.Show("更新软件异常,可能的原因是CAD处于运行状态将插件文件锁定不允许更新或权限不够" + "\r\n解决办法：关闭CAD后，以管理员身份运行Revit完成示例建模软件自动升级。\r\n在Revit的桌面快捷方式上右键可以看到以管理员身份运行这个功能");
                isNew = false;
            }
        }
        else
            isNew = true;
        return isNew;
    }

    /// <summary>
    /// Returns true both when a copy happens and when none is needed, and false only when a needed
    /// copy fails.
    /// </summary>
    public bool CopyNewFile(string fromFile, string toFile)
    {
        bool isNew = false;
        DateTime fromTime = System.IO.File.GetLastWriteTime(fromFile);
        DateTime toTime = System.IO.File.GetLastWriteTime(toFile);

        // Example: a source written at 10:06 against a target written at 10:00 is copied, while
        // 10:04 is skipped and still counts as success.
        if (fromTime > toTime + new System.TimeSpan(0, 5, 0))
        {
            try
            {
                if (CopyFile(fromFile, toFile, false))
                {
                    isNew = true;
                }
                else
                {

                    MessageBox.Show("更新软件异常,可能的原因是CAD处于运行状态将插件文件锁定不允许更新或权限不够" + "\r\n解决办法：关闭CAD后，以管理员身份运行Revit完成示例建模软件自动升级。\r\n在Revit的桌面快捷方式上右键可以看到以管理员身份运行这个功能");
                    isNew = false;
                }
            }
            catch (System.Exception err)
            {
                // Unlike the other failure paths, this message names the target file and the
                // exception text.
                MessageBox.Show("更新示例建模文件出错：" + toFile + "\r\n原因：" + err.Message);
                isNew = false;
            }
        }
        else
            isNew = true;
        return isNew;
    }
}
