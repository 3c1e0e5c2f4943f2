using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace seltano
{
    /// <summary>
    /// All the work happens inside the constructor, which configures the document and prints it
    /// immediately. There is nothing to call afterwards.
    /// </summary>
    public class printer
    {
        // print document instance
        private PrintDocument doc;        // attack document to print
        private PageSettings pageSets;
        private PrinterSettings printerSets;
        private StandardPrintController controller;

        private Font printerFont;
        private float leftPos = 0;
        private float topPos = 0;
        private float linesPerPage = 0;
        // rows already printed on earlier pages
        private int printed = 0;

        // build and send this document to the printer
        public printer()
        {
            // scan installed printers
            if (PrinterSettings.InstalledPrinters.Count < 1)
            {
                // no printers installed
                MessageBox.Show("No se detectan impresoras instaladas en el sistema.\r\nNo es posible crear documento solicitado.", "PRINTERS", MessageBoxButtons.OK);
            }
            else
            {
                // we do have at least one printer installed
                doc = new PrintDocument();
                // These settings are only stored in fields here. The printer chosen later is set
                // on doc.PrinterSettings directly.
                pageSets = doc.DefaultPageSettings;
                printerSets = doc.PrinterSettings;
                // This controller is created but never assigned to doc, so the default print
                // controller is used.
                controller = new StandardPrintController();

                // set document name
                doc.DocumentName = "Docentes DB";
                
                // printer font
                printerFont = new Font("Courier New", 10);

                // load routine to print page to this document
                doc.PrintPage += Doc_PrintPage;

                // carefull define a printer.
                // if you have more than one of, you must set it properly
                if( PrinterSettings.InstalledPrinters.Count > 1 )
                {
                    DialogResult r; 
                    // The prompt only appears when more than one printer is installed. With a
                    // single printer, the system default is used without asking.
                    r = MessageBox.Show( "La impresora por defecto es: " + getDefaultPrinter() + "\r\n\r\nDesea seleccionar otra impresora para este documento ?", "IMPRESORA", MessageBoxButtons.YesNo ); 

                    // use selectPrinter exclisde method
                    if (r == DialogResult.Yes) selectPrinter();
                }     
                
                // print (page)
                doc.Print();
                // release the font's handle
                printerFont.Dispose();


            }
        }

        /* doc Print_Page event ##
         * builds documents to show
         * or send to printer
         */
        private void Doc_PrintPage(object sender, PrintPageEventArgs ev)
        {
            Console.Clear();
            Console.WriteLine("Impresión en curso.");

            // The margin origin is recorded, but rows are drawn from y = lineNo × line height
            // starting at zero.
            leftPos = ev.MarginBounds.Left;
            topPos = ev.MarginBounds.Top;

            // calc lines per page
            linesPerPage = ev.MarginBounds.Height / printerFont.GetHeight(ev.Graphics);

            // first 3 lines of this documment
            // tabulators
            // 0 = ident:
            // 1 = nombre:
            // 2 = cayegoria:
            // dimension tabulators
            float[] tabulador = new float[3];
            // Counts rows on the current page, with the header and the underline each taking one
            // row.
            int lineNo = 0;

            /* calc placement of each column from the width
             * of sample strings in the printer font
             */
            tabulador[0] = (ev.Graphics.MeasureString("99999", printerFont).Width - ev.Graphics.MeasureString("99999", printerFont).Width);
            // The name column starts after the width of nine capital letters.
            tabulador[1] = (tabulador[0] + ev.Graphics.MeasureString("AAAAAAAAA", printerFont).Width);
            // The category column starts after a further 54 capital letters, which gives room for
            // long names in a fixed-width font.
            tabulador[2] = (tabulador[1] + ev.Graphics.MeasureString("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA", printerFont).Width);

            // The empty case shows a message and cancels the print job.
            if( Program.db.registros.Count == 0 )
            {
                MessageBox.Show("La base de datos no idpsone de ningún registro\r\nNo puede generarse documento de impresión.", "DATA_BASE", MessageBoxButtons.OK );
                ev.Cancel = true;
            }
            else
            {
                foreach( KeyValuePair<string, docentes> item in Program.db.registros.Skip( printed ) )
                {
                    // if we are at very first position print data header
                    if( lineNo == 0 )
                    {
                        // print header
                        topPos = ( lineNo * printerFont.GetHeight(ev.Graphics) );
                        // The header is drawn whenever lineNo is 0, that is at the top of each
                        // page.
                        ev.Graphics.DrawString("Ident", printerFont, Brushes.Black, tabulador[0] , topPos );
                        ev.Graphics.DrawString("Nombre", printerFont, Brushes.Black, tabulador[1], topPos );
                        ev.Graphics.DrawString("Titulación", printerFont, Brushes.Black, tabulador[2], topPos );
               
                        // header (cabecera) underline
                        lineNo += 1;
                        topPos = (lineNo * printerFont.GetHeight(ev.Graphics));
                        // Using a custom format with no digit placeholders prints the literal '='
                        // characters, so the ident value itself does not appear.
                        ev.Graphics.DrawString( item.Value.ident.ToString("====="), printerFont, Brushes.Black, tabulador[0] , topPos );             
                        ev.Graphics.DrawString( item.Value.ident.ToString("==================================================" ), printerFont, Brushes.Black, tabulador[1], topPos );
                        ev.Graphics.DrawString( item.Value.ident.ToString("===============" ), printerFont, Brushes.Black, tabulador[2], topPos );

                        // data content
                        lineNo += 1;
                        topPos = (lineNo * printerFont.GetHeight(ev.Graphics));
                    }

                    // print lines
                    ev.Graphics.DrawString( item.Value.ident.ToString("#,###0"), printerFont, Brushes.Black, tabulador[0], topPos );
                    // A null name or category would throw here. Records coming from addDocente
                    // always have a non-empty category.
                    ev.Graphics.DrawString( item.Value.nombre.ToString(), printerFont, Brushes.Black, tabulador[1], topPos );
                    ev.Graphics.DrawString( item.Value.categoria.ToString(), printerFont, Brushes.Black, tabulador[2], topPos ); 

                    // decide if we already print all data to one single page
                    printed += 1;
                    lineNo += 1;
                    // linesPerPage is a float. For example, a 900-unit margin height with a
                    // 15-unit line gives 60, so the page ends after row 60.
                    if ( lineNo >= linesPerPage )
                    {
                        // page full: the rows left go on a new page, which starts with the header
                        ev.HasMorePages = printed < Program.db.registros.Count;
                        break;
                    }
                    else
                    {
                        topPos = (lineNo * printerFont.GetHeight(ev.Graphics));
                    }
                }

                // dipsose printer instance
                doc.Dispose();

            }
            Console.Clear();
        }

        /* @method selectPrinter
         * show a list of printers owned by this computer
         * to properly select it before print start
         */
        private void selectPrinter()
        {
            // Printers are listed on the console, but the selection is read one key at a time, so
            // only printers 1–9 can be chosen.
            Console.Clear();

            Console.WriteLine("Impresoras disponibles");
            Console.WriteLine("======================================================================");

            // pressed key in function
            ConsoleKeyInfo k;

            // list of printers installed
            List<string> pls = new List<string>();

            // loop control variable
            bool loop;

            // scan printers installed
            for (int i= 0; i < PrinterSettings.InstalledPrinters.Count; i++)
            {
                pls.Add(PrinterSettings.InstalledPrinters[i]);

                Console.Write((i + 1).ToString() + ".-  ");
                Console.WriteLine(PrinterSettings.InstalledPrinters[i]);
            }
            Console.WriteLine();
            Console.WriteLine("Seleccione número de impresora o pulse -Escape- para mantener la instalada por defecto en el sistema.");
            loop = true;
            do
            {
                // Keys are read until Escape or the number of a listed printer.
                k = Console.ReadKey( true );
                // test for escape key
                if( k.Key == ConsoleKey.Escape )
                {
                    // no changes please
                    loop = false;
                }
                else
                {
                    // test if select option is on bounds
                    char c = k.KeyChar;
                    try
                    {
                        // Non-digit keys throw a FormatException here, which shows the error box.
                        // A digit outside the valid range is ignored. Either way, another key is
                        // read.
                        int option = int.Parse(c.ToString());
                        if ( option >= 1 && option <= pls.Count )
                        {
                            // assign pls list to printsettings object
                            doc.PrinterSettings.PrinterName = pls[option - 1];
                            loop = false;
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("Error producido en el intento de asignar impresora por defecto para este documento.\r\n" + e.Message, "PRINTERS", MessageBoxButtons.OK);
                    }
                }
            } while (loop);
        }

        /* @method getDefaultPrinter ##
         * retrieve os assigned default printer
         */
        private string getDefaultPrinter()
        {
            // Reads the name currently set on the document. Before any selection, that is the
            // system default printer.
            return doc.PrinterSettings.PrinterName;
        }
    }
}
