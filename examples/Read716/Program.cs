/*
 * Reads the 716 file named by the first argument, whole or, when two more arguments give start and
 * end depths, only that range, then prints the header properties and every table row, returning 1
 * if no table comes back.
 */
using System;
using System.Data;
using System.Globalization;
using File716Analyser;
using JTQXPublic;

namespace Read716
{
    /// <summary>
    /// 示例：读取命令行给出的716文件（可带起始、结束深度），打印文件头和数据表
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            F_716Analysis analysis = new F_716Analysis();
            IFileAnalysiser reader = analysis;
            // With no arguments the name is empty, and the tests show an empty name gives a null
            // table, so Main then returns 1.
            string fName = args.Length > 0 ? args[0] : "";
            DataTable table;
            if (args.Length >= 3)
            {
                reader.ReadHeaderFromFile(fName);
                // The header is read before the segment, the same order the segment test uses;
                // invariant-culture parsing reads 1007.5 the same under any locale.
                table = reader.ReadDataFromFile(fName, double.Parse(args[1], CultureInfo.InvariantCulture), double.Parse(args[2], CultureInfo.InvariantCulture));
            }
            else
                table = reader.ReadDataFromFile(fName);
            if (table == null) return 1;

            Console.WriteLine("ID: {0}", analysis.ID);
            Console.WriteLine("UnitName: {0}", analysis.UnitName);
            Console.WriteLine("WellName: {0}", analysis.WellName);
            Console.WriteLine("CurveCount: {0}  CurveName: {1}", analysis.CurveCount, string.Join(" ", analysis.CurveName));
            Console.WriteLine("FileStartDepth: {0}  FileEndDepth: {1}  FileStepDepth: {2}  FileStepNumber: {3}",
                analysis.FileStartDepth, analysis.FileEndDepth, analysis.FileStepDepth, analysis.FileStepNumber);
            Console.WriteLine();

            foreach (DataColumn c in table.Columns)
                Console.Write("{0,12}", c.ColumnName);
            Console.WriteLine();
            foreach (DataRow r in table.Rows)
            {
                foreach (object v in r.ItemArray)
                    Console.Write("{0,12}", v);
                Console.WriteLine();
            }
            return 0;
        }
    }
}
