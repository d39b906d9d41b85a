/*
 * Finds a window of a process by collecting every handle User32.EnumWindows reports, then
 * returning the first whose owner process id matches, or IntPtr.Zero if none does.
 */
using System;
using System.Collections;

namespace BelbeNix.Controls {
    public class WinUtils {

        ArrayList windowsList;

        public IntPtr GetWindowsHandlerByProcessId(int processid) {
            windowsList = new ArrayList();
            User32.EnumWindows(new User32.EnumWindowsProc(WindowEnum), 0);
            System.IntPtr findedProcess = IntPtr.Zero;
            foreach (System.IntPtr ptr in windowsList) {
                User32.GetWindowThreadProcessId(ptr, ref findedProcess);
                if ((findedProcess).ToInt32() == processid)
                    return ptr;
            }
            return IntPtr.Zero;
        }

        private int WindowEnum(System.IntPtr hWnd, int lParam) {
            windowsList.Add(hWnd);
            // Returning 1 lets enumeration continue through all windows.
            return 1;
        }

    }
}
