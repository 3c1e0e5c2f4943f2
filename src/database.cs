using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace seltano
{
    /// <summary>
    /// Holds the teacher register in memory, keyed by upper-cased name, and saves it to one binary
    /// file beside the program. Loading happens in the constructor, and saving happens on Dispose
    /// or on an explicit closeDatabase call.
    /// </summary>
    public class database
    {
        #region *** PROPIEDADES ***

        /* 
         * Propiedades de esta clase
         * =========================
         */
        
        // register a list of 'docentes en this database
        public SortedDictionary<string, docentes> registros 
        {
            get
            {
                // Returns the live collection rather than a copy, so callers such as the printer
                // see every change and can change it themselves.
                return bTree;
            }
        }

        /* 
         * campos de esta clase
         * ====================
         */

        // binary tree collection of 'docentes'
        protected SortedDictionary<string, docentes> bTree = new SortedDictionary<string, docentes>();

        // path to application
        protected string appPath = Application.StartupPath;  
        
        // database's name
        protected string dbName = @"database_docentes.norvaza";

        // status of this database
        protected string incidencia = "ok";

        #endregion

        #region *** CONSTRUCTOR ***

        /* @constructor construct ##
         * load stored data, if any
         */

        public database()
        {
            // open database was pervious saved to harddisk; a file that can't be read is left
            // as it is: the program stops before anything could overwrite it
            if (!openDatabase())
            {
                GC.SuppressFinalize(this);
                MessageBox.Show("No es posible leer la base de datos.\r\n" + incidencia + "\r\n\r\nLa aplicación se cerrará sin modificarla.", "DATA_BASE", MessageBoxButtons.OK);
                Environment.Exit(1);
            }
        }

        #endregion

        #region *** METHODS ***

        /* @destructor dispose ##
         * it properly disposes this object
         * upon easier invocation from main course & 
         * includes database_persistence
         */

        ~database()
        {
            // The finalizer writes the file only when Dispose was never called.
            Dispose();
        }
         
        // dispose this object
        public void Dispose()
        {
            //  dispose all resources considered in this database object
            GC.SuppressFinalize(this);
            closeDatabase();
        }

        /* @method addDocente ##
         * add a docente (teacher) to database
         */
        
        public void addDocente( docentes item )
        {
            // item does exist (i.e. this is not an strange data row delivered here)
            if(item.categoria != "" )
            {
                // get name uppercase
                string key = item.nombre.ToUpper();
                // scan registers to find if is duplicated (avoid duplications!)
                if (bTree.ContainsKey( key ))
                {
                    // duplication in course
                    DialogResult q;
                    // Only the duplicate case asks the user. Answering No keeps the stored teacher
                    // and drops the new one without any message.
                    q = MessageBox.Show("Nombre_Docente ya existe en la base de datos\r\nDesea actualizarlo ? ", "Duplicado", MessageBoxButtons.YesNo );
                    // yes we want to update data
                    if ( q == DialogResult.Yes )
                    {
                        // The key is the upper-cased name, so "ana" and "ANA" count as the same
                        // teacher. Replacing the entry keeps that key and stores the new item
                        // exactly as it was typed.
                        bTree[key] = item;
                    }
                }
                else
                {
                    // no duplication, item not previously inside the collection
                    bTree.Add( key, item );
                }
            }
        }

        /* @method remove ##
         * remove a registered docente, if exists
         */
        public void removeDocente()
        {
            // A user can only remove an entry by name. The typed name is upper-cased to match the
            // stored keys.
            Console.Clear();
            Console.Write("Nombre a eliminar: ");
            // read name to eliminate from database
            string nom = Console.ReadLine().ToUpper();
            // check if exist to remove
            if( bTree.ContainsKey( nom ) )
            {
                // confirm removal
                DialogResult q;
                q = MessageBox.Show("Está completamente seguro de eliminar registro ?", "Eliminar", MessageBoxButtons.YesNo );
                // yes we do want to remove
                if( q == DialogResult.Yes )
                {
                    // The change stays in memory until closeDatabase runs, either from menu option
                    // 6 or on exit.
                    bTree.Remove( nom );
                }
            }
            else MessageBox.Show( "Nombre_Docente no existe en la base de datos\r\n", "Eliminar", MessageBoxButtons.OK );
        }

        /* @method Lista ##
         * List all registers in this database
         */

        public void Lista()
        {
            Console.Clear();
            // Right-aligns headers and values so they end at column 10. For example, ident 1234
            // formats as "1,234" (5 chars) and starts at column 5.
            Console.CursorLeft = ( 10 - "Ident".Length );
            Console.Write( "IDENT" );
            Console.CursorLeft = 15;
            Console.Write( "NOMBRE" );
            Console.CursorLeft = 70;
            Console.WriteLine( "CATEGORIA" );

            Console.CursorLeft = ( 10 - "Ident".Length );
            Console.Write( "-----" );
            Console.CursorLeft = 15;
            Console.Write( "------" );
            Console.CursorLeft = 70;
            Console.WriteLine("---------");

            foreach( KeyValuePair< string, docentes > registro in bTree )
            {
                // Values of 10,000,000 or more format to 10 or more characters and start at column
                // 0: the column never goes below it, where Console.CursorLeft would throw.
                Console.CursorLeft = Math.Max( 0, 10 - registro.Value.ident.ToString( "#,##0" ).Length );
                Console.Write( registro.Value.ident.ToString( "#,##0" ) );
                Console.CursorLeft = 15;
                Console.Write( registro.Value.nombre );
                Console.CursorLeft = 70;
                Console.WriteLine( registro.Value.categoria );
            }

            Console.WriteLine();
            Console.CursorLeft = 15;
            // Waits for Escape so the list stays on screen. Every other key is ignored.
            Console.Write("Pulse la tecla -Escape- para volver al menú.");
            
            while (Console.ReadKey(true).Key != ConsoleKey.Escape);
            Console.Clear();
        }

        /* @method Imprime ##
         * Print all registers hosted in this database
         */
         public void Imprime()
        {
            // create instance of printer
            printer p = new printer();
        }

        /* @method RemoveAll ##
         * remove all register in this database
         */
        public void RemoveAll()
        {
            DialogResult q;
            // The user is asked to confirm the wipe before being offered a backup.
            q = MessageBox.Show("Esta opción eliminará todos los registros de la base de datos\r\n\r\nEstá seguro de continuar ?", "Eliminar", MessageBoxButtons.YesNo);

            if ( q == DialogResult.Yes )
            {
                // user dial 'Yes' release all data in this database,
                // but clone ir before all
                DialogResult r;
                r = MessageBox.Show( "Desea crear una copia de seguridad de los datos antes de eliminar ?\r\n", "Clonar", MessageBoxButtons.YesNo );
                // yes we do want to create a duplicate
                if( r == DialogResult.Yes)
                {
                    // The clone is written from the current in-memory register before it is
                    // replaced. Unsaved additions are therefore included in the backup. A clone
                    // that fails is told, and nothing is wiped.
                    if (!cloneDataBase())
                    {
                        MessageBox.Show("No ha sido posible crear la copia de seguridad.\r\n" + incidencia + "\r\n\r\nNo se elimina ningún registro.", "Clonar", MessageBoxButtons.OK);
                        return;
                    }
                }
                // creates a new, void btree that kill all previous
                this.bTree = new SortedDictionary<string, docentes>(); 
                // save empty database
                this.closeDatabase();
            }
        }

        /* @method openDatabase : bool ##
         * open/attach a previously saved database in app usr directory
         */

        public bool openDatabase()
        {
            // build pzath to file
            string fileDB = appPath + "\\" + dbName;
            // return status of this method
            bool b = true;

            // does this file already exist ? load it and try attach to it
            if( File.Exists( fileDB ) )
            {
                // Any earlier error status is reset before a new load. A missing file leaves both
                // the status and the current register unchanged, and the method still reports
                // true.
                this.incidencia = "ok";

                // open srore image instance
                try
                {
                    // bulding File Stream class instance to be used
                    using (FileStream fs = new FileStream(fileDB, FileMode.Open,FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        // move pointer to beginning of stream
                        fs.Seek(0, SeekOrigin.Begin);

                        // retrieve stored btree structure
                        BinaryFormatter bf = new BinaryFormatter();
                        // accept only the types stored by this database
                        bf.Binder = new databaseBinder();

                        // Replaces the whole in-memory register. If deserialising fails, the
                        // previous collection is kept and the exception message goes to
                        // incidencia.
                        this.bTree = (SortedDictionary < string , docentes> ) bf.Deserialize(fs);

                        // close stream prior to end of method
                         fs.Close();
                    }
                }  
                catch(Exception e)
                {
                    // Failure is reported only through the return value and incidencia. The
                    // constructor then tells the user and stops the program.
                    b = false;
                    this.incidencia = e.Message;
                }
            }
            // return to caller sub routine
            return b;
        }

        /* @method closeDatabase() : bool ##
         * close an a btree collection/create and save it to hardisk
         */

        public bool closeDatabase()
        {
            // build path to this database
            string fileDB = appPath + "\\" + dbName;
            // return status for this method ops
            bool retVal = true;
            // clear incidency global variable
            this.incidencia = "ok";

            // this file already exist ? 
            if ( File.Exists( fileDB ) )
            {
                // file already exist, overwrite it
                try
                {
                    // bulding File Stream class instance to be used
                    using (FileStream fs = new FileStream(fileDB + ".tmp", FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        // prepare binary formatter
                        BinaryFormatter bf = new BinaryFormatter();

                        // serialze btree collection to harddisk
                        bf.Serialize( fs, this.bTree );

                        // close file stream ops
                        fs.Close();
                    }
                    // the saved file is replaced only by a whole new copy
                    File.Replace(fileDB + ".tmp", fileDB, null);
                }
                catch (Exception e)
                {
                    // The new copy is written beside the file, so a failure leaves the saved
                    // file as it was.
                    retVal = false;
                    this.incidencia = e.Message;
                }
            }
            else
            {
                // this file does not exist, create it
                try
                {
                    // bulding File Stream class instance to be used
                    using (FileStream fs = new FileStream(fileDB, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        // prepare binary formatter
                        BinaryFormatter bf = new BinaryFormatter();

                        // serialze btree collection to harddisk
                        bf.Serialize( fs, this.bTree );

                        // close file stream ops
                        fs.Close();
                    }
                }
                catch (Exception e)
                {
                    // OpenOrCreate is used only when the file is missing, so there is no old
                    // content to overwrite here.
                    retVal = false;
                    this.incidencia = e.Message;
                }
            }
            // a failed save, either way, is told to the user
            if (!retVal) MessageBox.Show("No ha sido posible guardar la base de datos.\r\n" + incidencia, "DATA_BASE", MessageBoxButtons.OK);
            // return to callet method
            return retVal;
        }

        /* @method cloneDataBase : bool ##
         * clone this database doing a copy to this app
         * startup directory (by default this doing before
         * initialize all collections in memory)
         */
        public bool cloneDataBase()
        {
            // build path to this database
            string fileDB = appPath + "\\clone_" + dbName;
            // return status for this method ops
            bool retVal = true;
            // clear incidency global variable
            this.incidencia = "ok";

            // this file already exist ? 
            if ( File.Exists(fileDB) )
            {
                // file already exist, overwrite it
                try
                {
                    // bulding File Stream class instance to be used
                    using ( FileStream fs = new FileStream(fileDB + ".tmp", FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite ) )
                    {
                        // prepare binary formatter
                        BinaryFormatter bf = new BinaryFormatter();

                        // serialze btree collection to harddisk
                        bf.Serialize(fs, this.bTree);

                        // close file stream ops
                        fs.Close();
                    }
                    // the old clone is replaced only by a whole new copy
                    File.Replace(fileDB + ".tmp", fileDB, null);
                }
                catch (Exception e)
                {
                    // Writes the register to a separate file prefixed "clone_". Each backup
                    // replaces the previous one, so only one generation is kept.
                    retVal = false;
                    this.incidencia = e.Message;
                }
            }
            else
            {
                // this file does not exist, create it
                try
                {
                    // bulding File Stream class instance to be used
                    using (FileStream fs = new FileStream(fileDB, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        // prepare binary formatter
                        BinaryFormatter bf = new BinaryFormatter();

                        // serialze btree collection to harddisk
                        bf.Serialize( fs, this.bTree );

                        // close file stream ops
                        fs.Close();
                    }
                }
                catch (Exception e)
                {
                    // A failed clone stops RemoveAll before it wipes the register.
                    retVal = false;
                    this.incidencia = e.Message;
                }
            }
            // return to callet method
            return retVal;
        }
        #endregion
    }

    // restricts deserialization to the types stored by the database
    internal sealed class databaseBinder : SerializationBinder
    {
        /// <summary>
        /// Called by BinaryFormatter for every type named in the stream. Throwing here aborts the
        /// load, and openDatabase catches that and reports it.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type t = Type.GetType(typeName + ", " + assemblyName);
            if (t == null || !isAllowed(t))
                throw new SerializationException("Tipo no permitido: " + typeName);
            return t;
        }

        /// <summary>
        /// Accepts arrays of allowed types, primitives, strings, docentes, and
        /// System.Collections.Generic types whose generic arguments are all allowed. This covers
        /// the SortedDictionary and its internal node and comparer types.
        /// </summary>
        private static bool isAllowed(Type t)
        {
            // Recursion handles element types of arrays of any rank and depth.
            if (t.IsArray) return isAllowed(t.GetElementType());
            if (t.IsPrimitive || t == typeof(string) || t == typeof(docentes)) return true;
            // Only types in this namespace are accepted, and only when every type argument passes
            // the same check.
            if (t.Namespace != "System.Collections.Generic") return false;
            foreach (Type arg in t.GetGenericArguments())
                if (!isAllowed(arg)) return false;
            return true;
        }
    }
}
