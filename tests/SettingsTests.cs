/*
 * Fills all 81 cells with grid coordinates, builds the matching JSON text alongside, saves the
 * settings to a temporary file and compares the file's text exactly.
 */
using System.IO;
using System.Text;
using Xunit;

namespace Sudoku
{
    public class SettingsTests
    {
        [Fact]
        public void WriteJsonDataSavesTheBlockCoordinates()
        {
            var settings = new Settings();
            var expected = new StringBuilder("{\"block\":[");
            for (int i = 0; i < 9; i++)
            {
                expected.Append(i > 0 ? ",{\"field\":[" : "{\"field\":[");
                for (int m = 0; m < 9; m++)
                {
                    // as BtSaveSetting_Click stores cell m of block i of the standard form
                    int j = (i % 3) * 3 + m % 3;
                    // For block 4, cell 5 this gives x = 3 + 2 = 5 and y = 3 + 1 = 4.
                    int n = (i / 3) * 3 + m / 3;
                    settings.parameter.block[i].field[m].x = j;
                    settings.parameter.block[i].field[m].y = n;
                    expected.Append(m > 0 ? "," : "").Append("{\"x\":" + j + ",\"y\":" + n + "}");
                }
                expected.Append("]}");
            }
            // A new Settings must have freeform false, or the saved text will not match.
            expected.Append("],\"freeform\":false}");
            string fileName = Path.GetTempFileName();

            settings.writeJsonData(fileName);

            Assert.Equal(expected.ToString(), File.ReadAllText(fileName));
            File.Delete(fileName);
        }
    }
}
