/*
 * Holds a Sudoku block layout (nine blocks of nine cell coordinates) plus a freeform flag, and
 * saves or loads it as JSON. writeJsonData serializes the current parameter into a memory buffer
 * and then writes that buffer to the file; readJsonData replaces parameter with the object read
 * back, showing any error in a message box and returning false.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Windows;

namespace Sudoku
{
    public struct Coordinate
    {
        public int x;
        public int y;
    }

    public class TBlock
    {
        public Coordinate[] field;
    }

    [Serializable]
    public class TSettings
    {
        [DataMember]
        public bool freeform;
        [DataMember]
        public TBlock[] block;

        public TSettings()
        {
            // Nine blocks of nine coordinates give the 81 cells of a 9x9 grid; each coordinate
            // starts at (0,0) until assigned.
            block = new TBlock[9];
            for (int b = 0; b < 9; b++)
            {
                block[b] = new TBlock(); 
                block[b].field = new Coordinate[9];
            }
        }
    }
    class Settings
    {
        public TSettings parameter = new TSettings();

        public void writeJsonData(string FileName)
        {
            var ms = new MemoryStream();
            var ser = new DataContractJsonSerializer(typeof(TSettings));
            ser.WriteObject(ms, parameter);
            // FileMode.Create overwrites an existing file of the same name.
            using (var sw = new FileStream(FileName, FileMode.Create))
            {
                ms.Position = 0;
                sw.Write(ms.ToArray(), 0, ms.ToArray().Length);
                ms.Close();
                sw.Close();
            }

        }

        public bool readJsonData(string FileName)
        {
            try
            {
                using (StreamReader Reader = new StreamReader(FileName))
                {
                    string JsonString = Reader.ReadToEnd();

                    var ms = new MemoryStream(Encoding.UTF8.GetBytes(JsonString));

                    var ser = new DataContractJsonSerializer(typeof(TSettings));

                    // If reading or parsing throws, this assignment never runs, so the previous
                    // parameter is kept.
                    parameter = ser.ReadObject(ms) as TSettings;


                }
                return true;
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message);
                return false;
            }
        }
    }
}
