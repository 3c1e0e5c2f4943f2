/*
 * Checks Program.readInt's rejection of bad entries and the category names that
 * docentes.literalCat gives for codes 1 to 3.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace seltano.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void readInt_passes_over_text_zero_and_out_of_range_entries()
        {
            // "uno" is not a number, 0 and 11 fall outside 1 to 10, so 7 is the first value
            // accepted and 8 is never read.
            Console.SetIn(new StringReader("uno\n0\n11\n7\n8\n"));
            Assert.Equal(7, Program.readInt(0, 25, 1, 10));
        }

        [Fact]
        public void literalCat_names_codes_1_to_3_only()
        {
            docentes d = new docentes();
            // Codes 0 and 4 both give an empty string.
            Assert.Equal(new[] { "", "Especialista", "Magister", "Doctorado", "" },
                new[] { 0, 1, 2, 3, 4 }.Select(d.literalCat));
        }
    }
}
