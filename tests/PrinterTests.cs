/*
 * Tests printing of the shared Program.db: each clears its entries, adds teachers, calls Imprime
 * and reads back the PDF that the CUPS-PDF queue writes. print() finds the new file by comparing
 * against the folder's files taken beforehand. pdfinfo and pdftotext check the page count and
 * text.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using static seltano.Tests.Boxes;

namespace seltano.Tests
{
    public class PrinterTests
    {
        // cups-pdf writes each job into PDF/ in the home folder of the user who prints
        static string folder = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

        // prints Program.db and waits a bounded time for the new PDF that the CUPS-PDF queue makes
        static string print()
        {
            // Files already in the folder are set aside, so an older job's PDF is never taken as
            // this one.
            string[] before = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
            Program.db.Imprime();
            // 300 polls 200 ms apart, about a minute.
            for (int i = 0; i < 300; i++, Thread.Sleep(200))
            {
                string pdf = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf").Except(before).FirstOrDefault() : null;
                // A PDF still being written fails pdfinfo, so the loop waits until the file can be
                // read.
                if (pdf != null && run("pdfinfo", "\"" + pdf + "\"") != null) return pdf;
            }
            throw new TimeoutException("no PDF in " + folder);
        }

        [Fact]
        public void print_makes_a_pdf_holding_every_teacher()
        {
            Program.db.registros.Clear();
            Program.db.addDocente(docente(1234, "Ana Ruiz", "Magister"));
            Program.db.addDocente(docente(57, "Luis Gil", "Doctorado"));

            string text = run("pdftotext", "-layout \"" + print() + "\" -");
            foreach (string s in new[] { "Ana Ruiz", "Magister", "Luis Gil", "Doctorado" })
                Assert.Contains(s, text);
        }

        [Fact]
        public void rows_past_a_full_page_go_on_a_second_page_under_the_header()
        {
            Program.db.registros.Clear();
            // Names padded to two digits, "Docente 01" to "Docente 80", sort in number order, so
            // Docente 80 comes last; 80 rows run past one page.
            for (int i = 1; i <= 80; i++)
                Program.db.addDocente(docente(i, "Docente " + i.ToString("00"), "Magister"));

            string pdf = print();
            Assert.Matches(@"Pages:\s+2\n", run("pdfinfo", "\"" + pdf + "\""));
            string second = run("pdftotext", "-layout -f 2 -l 2 \"" + pdf + "\" -").TrimStart();
            // The second page must begin with the column header again, then carry the last row.
            Assert.StartsWith("Ident", second);
            Assert.Contains("Docente 80", second);
        }
    }
}
