using System;
using System.Collections.Generic;

namespace seltano
{

    /// <summary>
    /// Required because BinaryFormatter stores these objects inside the saved SortedDictionary.
    /// Renaming fields or the class would break reading older files.
    /// </summary>
    [Serializable]
    public class docentes
    {
        /* @enum licencia @int ##
         * Enum List for categories
         */
        public enum licencia: int
        {
            /// <summary>
            /// Values start at 1 to match the menu keys 1–3 and the range check in literalCat.
            /// </summary>
            Especialista = 1, Magister, Doctorado
        }

        /*
         * Properties
         * ==========
         */

        // ident
        public int ident
        {
            get { return id; }
            set { id = value; }
        }

        // name
        public string nombre
        {
            get { return name; }
            set { name = value; }
        }

        // categoria
        public string categoria
        {
            get { return cat; }
            set { cat = value; }
        }

        /*
         * Fields
         * ======
         */

        // ident numeric id of this teacher (docente)
        protected int id;
        
        // name of this teacher (docente)
        protected string name;

        // cat category of this docente
        protected string cat;

        /*
         * method docentes constructor
         * ****
         */
        public docentes()
        {
            // do not go any on here
        }

        /* @method literalCat : str ##
         * Convert numeric value into its
         * enum list corresponding literal
         */
        public string literalCat( int code )
        {
            // Codes outside 1–3 give an empty string, which addDocente treats as "no record".
            if (code < 1 || code > 3) return ""; else
            return Enum.GetName( typeof(licencia), code );
        }

    }
}
