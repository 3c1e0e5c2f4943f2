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
            d.addDocente(docente(2, "Luis", ""));
            Assert.Equal(new[] { "ANA" }, d.registros.Keys);

            Assert.Equal(new[] { "Duplicado" }, answer(() => d.addDocente(docente(3, "ana", "Doctorado")), DialogResult.No));
            Assert.Equal(1, d.registros["ANA"].ident);

            Assert.Equal(new[] { "Duplicado" }, answer(() => d.addDocente(docente(4, "ana", "Magister")), DialogResult.Yes));
            Assert.Equal(4, d.registros["ANA"].ident);
            Assert.Equal("Magister", d.registros["ANA"].categoria);
        }

        [Fact]
        public void remove_by_name_asks_and_an_unknown_name_shows_an_error()
        {
            database d = fresh();
            d.addDocente(docente(1, "Ana", "Especialista"));

            Console.SetIn(new StringReader("nadie\n"));
            Assert.Equal(new[] { "Eliminar" }, answer(d.removeDocente, DialogResult.OK));
            Assert.Single(d.registros);

            Console.SetIn(new StringReader("aNa\n"));
            Assert.Equal(new[] { "Eliminar" }, answer(d.removeDocente, DialogResult.Yes));
            Assert.Empty(d.registros);
        }

        [Fact]
        public void remove_all_saves_an_empty_register_and_a_clone_of_the_old_one()
        {
            database d = fresh();
            d.addDocente(docente(1, "Ana", "Especialista"));
            d.addDocente(docente(2, "Luis", "Doctorado"));

            string clone = Path.Combine(Application.StartupPath, "clone_database_docentes.norvaza");
            File.Delete(clone);
            Assert.Equal(new[] { "Eliminar", "Clonar" }, answer(d.RemoveAll, DialogResult.Yes, DialogResult.Yes));
            Assert.Empty(d.registros);
            Assert.Empty(loaded().registros);

            File.Copy(clone, register, true);
            Assert.Equal(new[] { "ANA", "LUIS" }, loaded().registros.Keys);
        }

        [Fact]
        public void save_and_reload_keeps_the_teachers_and_refuses_foreign_types()
        {
            database d = fresh();
            d.addDocente(docente(1234, "Ana", "Magister"));
            d.addDocente(docente(57, "Luis", "Doctorado"));
            Assert.True(d.closeDatabase());

            database e = loaded();
            Assert.Equal(new[] { "ANA:1234:Magister", "LUIS:57:Doctorado" },
                e.registros.Select(r => r.Key + ":" + r.Value.ident + ":" + r.Value.categoria));

            SortedDictionary<string, docentes> foreign = new SortedDictionary<string, docentes> { { "ANA", new intruso() } };
            using (FileStream fs = File.Create(register))
                new BinaryFormatter().Serialize(fs, foreign);
            Assert.False(e.openDatabase());
            Assert.Equal(2, e.registros.Count);
        }
    }
}
