/*
 * Starts the Windows Forms application as a single instance. Main looks for another running
 * process with the same name. If it finds one, it searches the top-level windows whose caption
 * matches the new main form's title for a window owned by that process, then restores and
 * foregrounds that window instead of running. Otherwise it runs the main form, with UI-thread
 * exceptions routed to a handler on LWMessenger.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace LW_Messenger;

internal static class Program
{
    [DllImport("USER32.DLL")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("USER32.DLL")]
    public static extern IntPtr FindWindow(string? lpClassName, string lpWindowName);

    [DllImport("USER32.DLL")]
    public static extern IntPtr FindWindowEx(IntPtr hWndParent, IntPtr hWindChildAfter, string? lpClassName, string lpWindowName);

    [DllImport("USER32.DLL")]
    public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("USER32.DLL")]
    public static extern unsafe uint GetWindowThreadProcessId(IntPtr hWnd, uint* lpdwProcessID);

    /// <summary>
    /// The ShowWindow command that restores a minimised or maximised window to its normal size and
    /// position.
    /// </summary>
    private const int SW_SHOWNORMAL = 1;

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static unsafe void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // Tell windows to send any unhandled UI thread exceptions to LWMessenger_UIThreadException
        Application.ThreadException += new ThreadExceptionEventHandler(LWMessenger.LWMessenger_UIThreadException);

        //Check that this is the first run of the Messenger program - from stack overflow
        //https://stackoverflow.com/questions/19147/what-is-the-correct-way-to-create-a-single-instance-wpf-application?rq=1
        Process currentProcess = Process.GetCurrentProcess();
        string programName = currentProcess.ProcessName;
        Process? previousInstance = null;
        // If several other processes share the name, the last one enumerated is kept.
        foreach (Process p in Process.GetProcesses())
        {
            if (p.ProcessName == programName && p.Id != Process.GetCurrentProcess().Id)
            {
                previousInstance = p;
            }
        }

        // Created before the check because its Text supplies the caption to search for.
        LWMessenger mainApp = new();

        if (previousInstance != null)
        {
            int[] intBuff = new int[1];
            IntPtr hMe = FindWindow(null, mainApp.Text);//This is class name and caption
            // Walks the windows with that caption through FindWindowEx until one belongs to the
            // earlier process; the loop stops when FindWindowEx returns zero.
            while (true)
            {
                // A one-slot native buffer for the process-id out parameter, which Marshal.Copy
                // then reads into intBuff.
                int* pid = stackalloc int[1];
                GetWindowThreadProcessId(hMe, (uint*) pid);
                Marshal.Copy((IntPtr) pid, intBuff, 0, 1);
                if (intBuff[0] == previousInstance.Id) break;
                hMe = FindWindowEx(IntPtr.Zero, hMe, null, mainApp.Text);

                if (hMe == IntPtr.Zero)
                {
                    break;
                }
            }

            ShowWindow(hMe, SW_SHOWNORMAL);
            SetForegroundWindow(hMe);
        }
        else
        {
            Application.Run(mainApp);
        }
    }
}
