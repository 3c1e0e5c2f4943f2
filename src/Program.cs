using System;
using System.Linq;

namespace seltano
{
    /// <summary>
    /// Console front end. The static db is created on first use of Program, which loads the saved
    /// file before the menu appears.
    /// </summary>
    class Program
    {
        // loop for control
        public static bool loop = true;

        // creat database for operations
        public static database db = new database();

        /* @main main method ##
         * maintenance for 'docentes
         */
        public static void Main()
        {
            // via menu operations
            do
            {
                menu();
            } while( loop );

            // close all active resources on bye
            Console.Clear();
            // Saves the register on exit; a failed save is told to the user.
            db.Dispose();
        }

        /* @method menu ##
         * main submenu for this project
         */
        public static void menu()
        {
            // start parameterization for this console app
            Console.Title = "Mantenimiento Docentes";
            // prepare console enviromnent
            Console.Clear();

            // draw menu options
            Console.CursorLeft = 10;
            Console.WriteLine("Opciones de menú");
            Console.CursorLeft = 10;
            Console.WriteLine("----------------");
            Console.CursorLeft = 10;
            Console.WriteLine("1.- Añadir registro.");
            Console.CursorLeft = 10;
            Console.WriteLine("2.- Eliminar registro.");
            Console.CursorLeft = 10;
            Console.WriteLine("3.- Eliminar todos los registros.");
            Console.CursorLeft = 10;
            Console.WriteLine("4.- Listar contenido.");
            Console.CursorLeft = 10;
            Console.WriteLine("5.- Imprimir contenido.");
            Console.CursorLeft = 10;
            Console.WriteLine("6.- Actualizar datos y continuar.");

            Console.CursorLeft = 10;
            Console.WriteLine("");

            Console.CursorLeft = 10;
            Console.Write("Pulse opción de menú / Tecla -Escape- para salir de la aplicación.");
            // operatively
            ConsoleKeyInfo lk;

            lk = Console.ReadKey(true);

            // The digit keys on the main keyboard and on the numeric keypad choose the same
            // option. Other keys just redraw the menu.
            switch( lk.Key )
            {
                // add new register
                case ConsoleKey.D1:
                case ConsoleKey.NumPad1:
                    // object receivng content to 
                    docentes d = getDocente();
                    // add register if pertinent
                    db.addDocente( d );
                    // When category entry was cancelled, categoria is an empty string and
                    // addDocente stores nothing.
                    break;
                // remove
                case ConsoleKey.D2:
                case ConsoleKey.NumPad2:
                    db.removeDocente();
                    break;
                // wipe out all registers
                case ConsoleKey.D3:
                case ConsoleKey.NumPad3:
                    db.RemoveAll();
                    break;
                // list all
                case ConsoleKey.D4:
                case ConsoleKey.NumPad4:
                    db.Lista();
                    break;
                // print all
                case ConsoleKey.D5:
                case ConsoleKey.NumPad5:
                    db.Imprime();
                    break;
                // save all changes and reload
                case ConsoleKey.D6:
                case ConsoleKey.NumPad6:
                    // The register is saved first and then reloaded, so the file is read back and
                    // replaces the in-memory copy. A failed save is told, and the copy is kept.
                    if (db.closeDatabase()) db.openDatabase();
                    break;
                // exit ::
                case ConsoleKey.Escape:
                    loop = false;
                    break;
            }
        }

        /* @method getdocente ##
         * get docente construct
         * ****
         * @ident integer
         * @nombre str
         * @cat str
         */
        public static docentes getDocente()
        {
            // create a docentes: docente
            docentes getDoc = new docentes();

            // redundant from both menus
            Console.Clear();
            Console.WriteLine("Nuevo docente.");
            Console.WriteLine( "................................" );
            Console.WriteLine();

            // y vertical coordinate storing
            int[] y = new int[3];

            // Each row for a field is recorded before its label is printed. The input is later
            // written at column 25 on the same row.
            y[0] = Console.CursorTop;
            Console.WriteLine("Ident:" );
            y[1] = Console.CursorTop;
            Console.WriteLine("Nombre: " );
            y[2] = Console.CursorTop;
            Console.WriteLine("Categoría: ");

            Console.WriteLine();
            Console.WriteLine();

            Console.WriteLine("**  Categorías  **");
            Console.WriteLine();
            int i = 0;
            // The numbers shown match the enum values 1–3 and the keys that readCategoria takes.
            foreach (string nombres in Enum.GetNames(typeof(docentes.licencia))) { i++; Console.WriteLine( i.ToString() + ".-  " + nombres ); }
            Console.WriteLine();
            Console.WriteLine("Escape en categoría cancela el registro de este dato." );

            // The input must be a whole number from 1 to int.MaxValue. Zero, negatives and text
            // are asked for again.
            getDoc.ident = readInt( y[0], 25, 1, int.MaxValue );

            // The name is not checked. A null (end of input) would make addDocente throw when it
            // upper-cases the name.
            getDoc.nombre = readString( y[1], 25 );
    
            getDoc.categoria = readCategoria( y[2], 25 );

            return getDoc;
        }

        // method local, read integer
        public static int readInt(int y, int x, int min, int max)
        {
            // return value
            int r = 0;

            // loop's predicate
            bool loop = true;
            // read entry with controls
            do
            {
                Console.CursorTop = y;
                Console.CursorLeft = x;
                // Blanks the input area before each retry so the old text does not remain.
                // Twenty-two spaces cover any int.
                Console.Write("                      ");
                Console.CursorTop = y;
                Console.CursorLeft = x;
                string v = Console.ReadLine();
                try
                {
                    r = int.Parse(v);
                    // A number outside min–max leaves loop set, and the field is cleared and read
                    // again.
                    if (r >= min && r <= max) loop = false;
                }
                catch
                {
                    // invalid entry, ask again
                }

            } while (loop);

            return r;
        }
        
        // method local, read new naming
        public static string readString(int y, int x)
        {
            // position cursor
            Console.CursorTop = y;
            Console.CursorLeft = x;
            // read entry
            return Console.ReadLine();
        }

        // method locall, read category code
        public static string readCategoria( int y, int x )
        {
            // return value
            string r = "";

            // loop's predicate
            bool loop = true;
            
            do
            {
                Console.CursorLeft = x;
                Console.CursorTop = y;
                // Keys other than 1–3 (main keyboard or keypad) and Escape are ignored, and the loop
                // waits for another key.
                switch( Console.ReadKey( true ).Key )
                {
                    case ConsoleKey.D1:
                    case ConsoleKey.NumPad1:
                        r = docentes.licencia.Especialista.ToString();
                        Console.Write( r );
                        loop = false;
                        break;
                    case ConsoleKey.D2:
                    case ConsoleKey.NumPad2:
                        r = docentes.licencia.Magister.ToString();
                        Console.Write(r);
                        loop = false;
                        break;
                    case ConsoleKey.D3:
                    case ConsoleKey.NumPad3:
                        r = docentes.licencia.Doctorado.ToString();
                        Console.Write(r);
                        loop = false;
                        break;
                    // The empty result returned here is what makes addDocente skip the record.
                    case ConsoleKey.Escape:
                        Console.Write( "*CANCELADO*" );
                        loop = false;
                        break;
                }
            } while( loop );

            return r;
        }
    }
}
