using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace seltano.Tests
{
    // What the tests share: the message boxes, the register file, fresh databases and commands.
    static class Boxes
    {
        // Runs call and answers each message box it opens with the next reply, from this thread:
        // the timer ticks inside the box's own message loop. Returns the boxes' captions.
        public static List<string> answer(Action call, params DialogResult[] replies)
        {
            List<string> captions = new List<string>();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f.DialogResult == DialogResult.None && captions.Count < replies.Length)
                    {
                        captions.Add(f.Text);
                        f.DialogResult = replies[captions.Count - 1];
                        break;
                    }
            };
            timer.Start();
            try { call(); } finally { timer.Stop(); }
            return captions;
        }

        public static string register = Path.Combine(Application.StartupPath, "database_docentes.norvaza");

        // a database loaded from the register file, whose finalizer won't save it later
        public static database loaded()
        {
            database d = new database();
            GC.SuppressFinalize(d);
            return d;
        }

        public static database fresh()
        {
            database d = loaded();
            d.registros.Clear();
            return d;
        }

        // runs a command and returns what it printed, or null when it failed
        public static string run(string command, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(command, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode == 0 ? output : null;
            }
        }

        public static docentes docente(int ident, string nombre, string categoria)
        {
            return new docentes { ident = ident, nombre = nombre, categoria = categoria };
        }
    }
}
