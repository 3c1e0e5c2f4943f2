/*
 * Tests of the database class: adding, removing, wiping, saving and reloading the register. Each
 * test starts from fresh(), a database with its finalizer suppressed and its entries cleared, and
 * answers the message boxes it expects through answer(), checking their captions in order. The
 * tests share the register file in the startup folder, and the assembly attribute runs them one at
 * a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Xunit;
using static seltano.Tests.Boxes;

namespace seltano.Tests
{
    public class DatabaseTests
    {
        // a type outside the set that the register's binder allows
        [Serializable]
        public class intruso : docentes { }

        [Fact]
        public void add_stores_under_the_upper_cased_name_and_asks_on_a_duplicate()
        {
            database d = fresh();
            d.addDocente(docente(1, "Ana", "Especialista"));
            // An empty category leaves the teacher out, so only ANA is a key afterwards.
            d.addDocente(docente(2, "Luis", ""));
            Assert.Equal(new[] { "ANA" }, d.registros.Keys);

            // A name that differs only in case is a duplicate of ANA and opens one "Duplicado"
            // box; No keeps the first entry, ident 1.
            Assert.Equal(new[] { "Duplicado" }, answer(() => d.addDocente(docente(3, "ana", "Doctorado")), DialogResult.No));
            Assert.Equal(1, d.registros["ANA"].ident);

            // Yes replaces the whole entry, so both ident and category come from the new teacher.
            Assert.Equal(new[] { "Duplicado" }, answer(() => d.addDocente(docente(4, "ana", "Magister")), DialogResult.Yes));
            Assert.Equal(4, d.registros["ANA"].ident);
            Assert.Equal("Magister", d.registros["ANA"].categoria);
        }

        [Fact]
        public void remove_by_name_asks_and_an_unknown_name_shows_an_error()
        {
            database d = fresh();
            d.addDocente(docente(1, "Ana", "Especialista"));

            // removeDocente reads the name from the console; "nadie" matches nothing, so its one
            // "Eliminar" box is answered with OK and the register keeps its entry.
            Console.SetIn(new StringReader("nadie\n"));
            Assert.Equal(new[] { "Eliminar" }, answer(d.removeDocente, DialogResult.OK));
            Assert.Single(d.registros);

            // "aNa" still finds ANA, and Yes removes it.
            Console.SetIn(new StringReader("aNa\n"));
            Assert.Equal(new[] { "Eliminar" }, answer(d.removeDocente, DialogResult.Yes));
            Assert.Empty(d.registros);
        }

        [Fact]
        public void remove_all_saves_an_empty_register_and_a_clone_of_the_old_one_but_wipes_nothing_when_the_clone_fails()
        {
            database d = fresh();
            d.addDocente(docente(1, "Ana", "Especialista"));
            d.addDocente(docente(2, "Luis", "Doctorado"));

            string clone = Path.Combine(Application.StartupPath, "clone_database_docentes.norvaza");
            File.Delete(clone);
            // A directory in the clone file's place makes the clone fail: "Eliminar" and "Clonar"
            // are answered Yes, a second "Clonar" box tells the failure, and both teachers stay.
            Directory.CreateDirectory(clone);
            try { Assert.Equal(new[] { "Eliminar", "Clonar", "Clonar" }, answer(d.RemoveAll, DialogResult.Yes, DialogResult.Yes, DialogResult.OK)); }
            finally { Directory.Delete(clone); }
            Assert.Equal(2, d.registros.Count);

            // With the clone path free, the same two answers empty the register and save it empty,
            // as a reload shows.
            Assert.Equal(new[] { "Eliminar", "Clonar" }, answer(d.RemoveAll, DialogResult.Yes, DialogResult.Yes));
            Assert.Empty(d.registros);
            Assert.Empty(loaded().registros);

            // The clone is a whole register: copied over the register file, it loads the two old
            // teachers.
            File.Copy(clone, register, true);
            Assert.Equal(new[] { "ANA", "LUIS" }, loaded().registros.Keys);
        }

        [Fact]
        public void save_and_reload_keeps_the_teachers_tells_a_failed_save_and_refuses_foreign_types()
        {
            database d = fresh();
            d.addDocente(docente(1234, "Ana", "Magister"));
            d.addDocente(docente(57, "Luis", "Doctorado"));
            // closeDatabase returns true once the register is written; keys come back in sorted
            // order with ident and category kept.
            Assert.True(d.closeDatabase());

            database e = loaded();
            Assert.Equal(new[] { "ANA:1234:Magister", "LUIS:57:Doctorado" },
                e.registros.Select(r => r.Key + ":" + r.Value.ident + ":" + r.Value.categoria));

            // the new copy can't be written: the user is told and the saved file stays whole
            d.addDocente(docente(3, "Carla", "Especialista"));
            // A directory at register + ".tmp" blocks that path, so Dispose shows one "DATA_BASE"
            // box and the saved file still holds two teachers, not Carla.
            Directory.CreateDirectory(register + ".tmp");
            try { Assert.Equal(new[] { "DATA_BASE" }, answer(d.Dispose, DialogResult.OK)); }
            finally { Directory.Delete(register + ".tmp"); }
            Assert.Equal(2, loaded().registros.Count);

            SortedDictionary<string, docentes> foreign = new SortedDictionary<string, docentes> { { "ANA", new intruso() } };
            using (FileStream fs = File.Create(register))
                new BinaryFormatter().Serialize(fs, foreign);
            // A file holding a type outside the allowed set makes openDatabase return false, and e
            // keeps the two entries it had.
            Assert.False(e.openDatabase());
            Assert.Equal(2, e.registros.Count);
            // a register that can't be read stops the program's start
            File.Delete(register);
        }
    }
}
