/*
 * Tests the 716 reader against files it builds itself: a 512-byte header of big-endian floats and
 * fixed-offset ASCII fields, then records holding, curve after curve, a fixed count of big-endian
 * float samples. Each sample value encodes its curve and sample index, so a misplaced read shows
 * up as a wrong number.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using JTQXPublic;
using Xunit;

namespace File716Analyser.Tests
{
    public class F_716AnalysisTests
    {
        /// <summary>
        /// 写一个716文件：曲线c的第k个采样点值为 (c + 1) * 1000 + k，末记录写满
        /// </summary>
        static string Write716(string[] names, float start, float end, float step, int perRecord)
        {
            // ID sits at 0, unit at 4, well at 84, a two-byte big-endian curve count at 164, name
            // slots from 168 (first 20) and 276, then start, end, step and samples per record at
            // 248, 252, 256, 264.
            byte[] header = new byte[512];
            Action<int, byte[]> put = (at, b) => Array.Copy(b, 0, header, at, b.Length);
            Func<float, byte[]> big = f => BitConverter.GetBytes(f).Reverse().ToArray();
            put(0, big(716f));
            put(4, Encoding.ASCII.GetBytes("UNIT"));
            put(84, Encoding.ASCII.GetBytes("WELL-1"));
            put(164, new[] { (byte)(names.Length >> 8), (byte)names.Length });
            for (int i = 0; i < names.Length; i++)
                put(i < 20 ? 168 + i * 4 : 276 + (i - 20) * 4, Encoding.ASCII.GetBytes(names[i]));
            put(248, big(start));
            put(252, big(end));
            put(256, big(step));
            put(264, big(perRecord));

            string fName = Path.GetTempFileName();
            using (FileStream fs = new FileStream(fName, FileMode.Create))
            {
                fs.Write(header, 0, 512);
                // Sample count is (end - start) / step + 1, rounded up to whole records: 1000 to
                // 1010 at 0.125 gives 81 samples, so two records of 64, the second padded with 47
                // extra samples per curve.
                int records = (int)Math.Ceiling(((end - start) / step + 1) / perRecord);
                for (int r = 0; r < records; r++)
                    for (int c = 0; c < names.Length; c++)
                        for (int s = 0; s < perRecord; s++)
                            fs.Write(big((c + 1) * 1000 + r * perRecord + s), 0, 4);
            }
            return fName;
        }

        [Fact]
        public void ReadHeaderFromFile_FillsProperties()
        {
            F_716Analysis analysis = new F_716Analysis();
            IFileAnalysiser reader = analysis;
            reader.ReadHeaderFromFile(Write716(new[] { "GR", "SP" }, 1000f, 1010f, 0.125f, 64));

            Assert.Equal(716f, analysis.ID);
            Assert.Equal("UNIT", analysis.UnitName);
            Assert.Equal("WELL-1", analysis.WellName);
            Assert.Equal(2, analysis.CurveCount);
            Assert.Equal(new[] { "GR", "SP" }, analysis.CurveName);
            Assert.Equal(1000.0, analysis.FileStartDepth);
            Assert.Equal(1010.0, analysis.FileEndDepth);
            Assert.Equal(0.125, analysis.FileStepDepth);
            Assert.Equal(64.0, analysis.FileStepNumber);
        }

        [Fact]
        public void ReadDataFromFile_ReadsEverySampleUpToTheLastPartFilledRecord()
        {
            IFileAnalysiser reader = new F_716Analysis();
            DataTable table = reader.ReadDataFromFile(Write716(new[] { "GR", "SP" }, 1000f, 1010f, 0.125f, 64));

            Assert.Equal(new[] { "DEPTH", "GR", "SP" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // 81 rows rather than 128, so the padding is dropped; row 64 opens the second record
            // at depth 1000 + 64 * 0.125 = 1008.
            Assert.Equal(81, table.Rows.Count);
            Assert.Equal(new object[] { 1000f, 1000f, 2000f }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { 1008f, 1064f, 2064f }, table.Rows[64].ItemArray);
            Assert.Equal(new object[] { 1010f, 1080f, 2080f }, table.Rows[80].ItemArray);
        }

        [Fact]
        public void ReadDataFromFile_Segment_HoldsTheSamplesBetweenTheDepths()
        {
            IFileAnalysiser reader = new F_716Analysis();
            string fName = Write716(new[] { "GR", "SP" }, 1000f, 1010f, 0.125f, 64);
            reader.ReadHeaderFromFile(fName);
            DataTable table = reader.ReadDataFromFile(fName, 1007.5, 1009);

            // 1007.5 is sample (1007.5 - 1000) / 0.125 = 60 and 1009 is sample 72, both ends
            // included, giving 13 rows.
            Assert.Equal(13, table.Rows.Count);
            Assert.Equal(new object[] { 1007.5f, 1060f, 2060f }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { 1009f, 1072f, 2072f }, table.Rows[12].ItemArray);
        }

        [Fact]
        public void ReadDataFromFile_EmptyOrMissingFileName_ShowsMessageAndReturnsNull()
        {
            IFileAnalysiser reader = new F_716Analysis();
            foreach (string fName in new[] { "", Path.Combine(Path.GetTempPath(), "missing.716") })
            {
                int shown = 0;
                DataTable table;
                // A Windows Forms timer ticks only while a message loop runs, so it fires during
                // the modal message the reader shows and closes any open form.
                using (Timer timer = new Timer { Interval = 100 })
                {
                    timer.Tick += (o, e) =>
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) { f.Close(); shown++; }
                    };
                    timer.Start();
                    table = reader.ReadDataFromFile(fName);
                }
                Assert.Null(table);
                Assert.True(shown > 0);
            }
        }

        [Fact]
        public void CurveNames_PastTheTwentiethFrom276_RepeatedNamesGetTheirIndex()
        {
            string[] names = Enumerable.Range(0, 22).Select(i => "C" + i).ToArray();
            // The 22nd name repeats C3 and lies past the twentieth slot, so it checks the 276
            // offset and duplicate handling together.
            names[21] = "C3";
            IFileAnalysiser reader = new F_716Analysis();
            DataTable table = reader.ReadDataFromFile(Write716(names, 0f, 0.5f, 0.5f, 2));

            Assert.Equal("C20", table.Columns[21].ColumnName);
            // Column 0 is DEPTH, so curve 21 is column 22; its repeated name C3 gets index 21
            // appended, giving C321.
            Assert.Equal("C321", table.Columns[22].ColumnName);
            // Sample 1 of curves 20 and 21 holds 21 * 1000 + 1 and 22 * 1000 + 1, at depth 0 + 1 *
            // 0.5.
            Assert.Equal(new object[] { 0.5f, 21001f, 22001f }, new[] { table.Rows[1][0], table.Rows[1][21], table.Rows[1][22] });
        }
    }
}
