using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Clamson.Clamd;
using OpenAVServiceMode.Antivirus;
using Xunit;

namespace MultiAntivirusSingleUse.Tests
{
    public class J09CloseTests
    {
        [Fact]
        public void J9_ClosingTheWindowStopsClamdAndPrintsDetections()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string eicar = Dirs.NewFile("eicar.j9com", Dirs.Eicar);
            ProcessStartInfo start = new ProcessStartInfo("mono", "MultiAntivirusSingleUse.exe .j9com");
            start.WorkingDirectory = dir;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process program = Process.Start(start))
            {
                string log = Path.Combine(dir, "clamav", "clamd.log");
                // Waits until clamd has reported the file, at most 3 minutes.
                for (int i = 0; i < 1800 && !(File.Exists(log) && File.ReadAllText(log).Contains(eicar.Replace('\\', '/') + ": Eicar")); i++)
                    Thread.Sleep(100);
                Assert.True(X.CloseWindow("Scheduler"));
                Assert.True(program.WaitForExit(60000));
                string output = program.StandardOutput.ReadToEnd();
                Assert.Contains(eicar + " virus name: Eicar-Test-Signature", output);
                Assert.ThrowsAny<Exception>(() => new ClamdClient("127.0.0.1", Module.PortClamd()).Ping());
            }
        }

        /// <summary>
        /// Sends WM_DELETE_WINDOW to a top-level window, as a window manager's close button does.
        /// </summary>
        static class X
        {
            [StructLayout(LayoutKind.Sequential)]
            struct ClientMessage
            {
                public int type; public IntPtr serial; public int sendEvent; public IntPtr display; public IntPtr window;
                public IntPtr messageType; public int format; public IntPtr d0, d1, d2, d3, d4;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public IntPtr[] pad;
            }
            [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
            [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
            [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
            [DllImport("libX11.so.6")] static extern int XQueryTree(IntPtr display, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out int n);
            [DllImport("libX11.so.6")] static extern int XFetchName(IntPtr display, IntPtr w, out IntPtr name);
            [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr display, IntPtr w, bool propagate, IntPtr mask, ref ClientMessage ev);
            [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);

            public static bool CloseWindow(string title)
            {
                IntPtr display = XOpenDisplay(IntPtr.Zero);
                IntPtr root, parent, children;
                int n;
                XQueryTree(display, XDefaultRootWindow(display), out root, out parent, out children, out n);
                bool closed = false;
                for (int i = 0; i < n; i++)
                {
                    IntPtr w = Marshal.ReadIntPtr(children, i * IntPtr.Size), name;
                    if (XFetchName(display, w, out name) == 0 || Marshal.PtrToStringAnsi(name) != title) continue;
                    ClientMessage ev = new ClientMessage { type = 33, window = w, format = 32, pad = new IntPtr[16] };
                    ev.messageType = XInternAtom(display, "WM_PROTOCOLS", false);
                    ev.d0 = XInternAtom(display, "WM_DELETE_WINDOW", false);
                    XSendEvent(display, w, false, IntPtr.Zero, ref ev);
                    closed = true;
                }
                XCloseDisplay(display);
                return closed;
            }
        }
    }
}
