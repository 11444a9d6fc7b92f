/*
 * Reports whether a file can be opened for read-write through the Win32 _lopen call. A failed open
 * counts as the file being in use, and a successful open is closed at once.
 */
using System;
using System.Runtime.InteropServices;

namespace ClashDetection
{
    internal class BLLCheckWord
    {
        public const int OF_READWRITE = 2;

        public const int OF_SHARE_DENY_NONE = 64;

        public readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        [DllImport("kernel32.dll")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        public bool checkfileopen(string vFileName)
        {
            // The handle is cut to its low 32 bits and sign-extended back, so an error return of
            // -1 still compares equal to HFILE_ERROR. Any failed open yields true, whatever the
            // cause.
            IntPtr vHandle = new IntPtr(unchecked((int)BLLCheckWord._lopen(vFileName, OF_READWRITE | OF_SHARE_DENY_NONE).ToInt64()));
            bool result;
            if (vHandle == this.HFILE_ERROR)
            {
                result = true;
            }
            else
            {
                BLLCheckWord.CloseHandle(vHandle);
                result = false;
            }
            return result;
        }
    }
}
