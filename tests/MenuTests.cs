/*
 * End-to-end tests that run the built program under mono inside a tmux session and read its
 * screen. keys() types into the session and waitFor() polls capture-pane until a text shows,
 * giving up after about 30 seconds. Each test copies the assembly into a temporary folder of its
 * own, so the register the program writes lands there. Every test ends by killing the tmux server
 * and deleting that folder, even when it fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using static seltano.Tests.Boxes;

namespace seltano.Tests
{
    // The program as a user runs it: Docentes.exe under mono in a terminal of a tmux server of the
    // test's own, typed at with send-keys and read with capture-pane.
    public class MenuTests
    {
        /// <summary>
        /// Every call passes -L with this name, so the tests use a tmux server on a socket of their
        /// own and kill-server ends only that server.
        /// </summary>
        const string server = "docentes-menu-test";

        /// <summary>
        /// run returns null on a nonzero exit, so null here means tmux failed; for example,
        /// has-session finds no session.
        /// </summary>
        static string tmux(string arguments) { return run("tmux", "-L " + server + " " + arguments); }

        static void keys(string keys) { tmux("send-keys -t menu " + keys); }

        // waits a bounded time for text on the screen, and returns the screen
        static string waitFor(string text)
        {
            string screen = "";
            // 150 polls 200 ms apart, about 30 seconds; the last screen is kept for the timeout
            // message.
            for (int i = 0; i < 150; i++, Thread.Sleep(200))
                if ((screen = tmux("capture-pane -p -t menu") ?? "").Contains(text)) return screen;
            throw new TimeoutException("'" + text + "' not shown on:\n" + screen);
        }

        // a folder of the test's own that holds the program
        static string copy()
        {
            // The GUID in "N" form makes the folder name unique for each call.
            string folder = Path.Combine(Path.GetTempPath(), "docentes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(typeof(database).Assembly.Location, Path.Combine(folder, "Docentes.exe"));
            return folder;
        }

        static void launch(string folder)
        {
            // A 120 by 40 session named menu starts in the folder; DISPLAY is passed on so the
            // program's message boxes can open, and MONO_IOMAP=all lets mono match Windows-style
            // paths.
            tmux("new-session -d -s menu -x 120 -y 40 -c \"" + folder + "\" \"env TERM=xterm DISPLAY=" + Environment.GetEnvironmentVariable("DISPLAY")
                + " MONO_IOMAP=all mono Docentes.exe\"");
        }

        static void start(string folder)
        {
            launch(folder);
            waitFor("Pulse opción de menú");
        }

        static void waitForExit()
        {
            // The loop stops when has-session fails, that is once the program has ended, or after
            // about 30 seconds without throwing.
            for (int i = 0; i < 150 && tmux("has-session -t menu") != null; i++) Thread.Sleep(200);
        }

        static void add(string ident, string nombre, string categoria)
        {
            keys("1");
            waitFor("Nuevo docente.");
            // The name is quoted so send-keys sends it as one argument, spaces included; the last
            // key picks the category, 2 giving Magister, and Escape cancels the entry.
            keys(ident + " Enter \"" + nombre + "\" Enter " + categoria);
            waitFor("Opciones de menú");
        }

        // the rows of the list (option 4), white space folded, after which Escape goes back
        static string[] list()
        {
            keys("4");
            string[] lines = waitFor("Pulse la tecla -Escape-").Split('\n');
            keys("Escape");
            waitFor("Opciones de menú");
            // Lines from just past the dashed rule up to the prompt are kept, trimmed and with
            // runs of white space folded to one space, and blank lines are dropped.
            return lines.SkipWhile(l => !l.Contains("-----")).Skip(1).TakeWhile(l => !l.Contains("Pulse la tecla"))
                .Select(l => Regex.Replace(l.Trim(), @"\s+", " ")).Where(l => l != "").ToArray();
        }

        [Fact]
        public void digits_add_list_save_and_leave_and_the_register_loads_again()
        {
            string folder = copy();
            // Rows come sorted by name, and idents are shown with thousands separators: 1234
            // appears as 1,234, 123456789 as 123,456,789. The cancelled teacher 99 has no row.
            string[] rows = { "57 Ana Ruiz Doctorado", "1,234 Bruno Diaz Magister", "123,456,789 Carla Gil Especialista" };
            try
            {
                start(folder);
                add("1234", "Bruno Diaz", "2");
                add("57", "Ana Ruiz", "3");
                add("123456789", "Carla Gil", "1");
                add("99", "Nadie Cancelado", "Escape");
                Assert.Equal(rows, list());

                keys("6");
                waitFor("Opciones de menú");
                keys("Escape");
                waitForExit();
                // The register file exists beside Docentes.exe once the program has left; the
                // restart below must list the same rows from it.
                Assert.True(File.Exists(Path.Combine(folder, "database_docentes.norvaza")));

                start(folder);
                Assert.Equal(rows, list());
            }
            finally
            {
                tmux("kill-server");
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void an_unreadable_register_is_told_and_left_as_it_was()
        {
            string folder = copy();
            string file = Path.Combine(folder, "database_docentes.norvaza");
            // The text is not a serialized register, so loading it at start fails.
            File.WriteAllText(file, "no es un registro");
            try
            {
                launch(folder);
                string box = null;
                // run gives null until xdotool finds a visible window titled exactly DATA_BASE;
                // about 30 seconds of polls at most.
                for (int i = 0; i < 150 && (box = run("xdotool", "search --onlyvisible --name ^DATA_BASE$")) == null; i++) Thread.Sleep(200);
                Assert.NotNull(box);
                run("xdotool", "key Return");
                waitForExit();
                Assert.Null(tmux("has-session -t menu"));
                // Once the box is dismissed the program ends and leaves the unreadable file
                // untouched.
                Assert.Equal("no es un registro", File.ReadAllText(file));
            }
            finally
            {
                tmux("kill-server");
                Directory.Delete(folder, true);
            }
        }
    }
}
