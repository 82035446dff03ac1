/*
 * Parses a binary 716 well-log file into a DataTable with a DEPTH column followed by one
 * single-precision column per curve. ReadHeaderFromFile reads fixed header offsets into the public
 * properties, and the ranged ReadDataFromFile sizes and addresses its reads from those properties,
 * so the header must be read first. The single-argument overload does both steps in that order
 * over the file's full depth range. Numeric fields are byte-reversed before BitConverter, which on
 * a little-endian machine reads values stored most-significant byte first. Errors go to a message
 * box and come back as null, 0 or an empty string rather than being thrown.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using JTQXPublic;

namespace File716Analyser
{
    /// <summary>
    /// 716文件解析类
    /// </summary>
    public class F_716Analysis :Component, IFileAnalysiser
    {
        #region 属性定义

        private float _ID; //解释成果文件ID
        /// <summary>
        /// 解释成果文件ID，只能是文件0开始位置，4个字节，浮点形
        /// </summary>
        public float ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        private string _UnitName; //公司名称
        /// <summary>
        /// 公司名称，只能是文件4开始位置读取，长度80字节，字符型
        /// </summary>
        public string UnitName
        {
            get { return _UnitName; }
            set { _UnitName = value; }
        }
        private string _WellName; //井名
        /// <summary>
        /// 井名，只能是文件84开始位置读取，长度80字节，字符型
        /// </summary>
        public string WellName
        {
            get { return _WellName; }
            set { _WellName = value; }
        }
        private int _CurveCount; //曲线条数
        /// <summary>
        /// 曲线条数，只能是文件164开始位置读取，长度2字节，整型
        /// </summary>
        public int CurveCount
        {
            get { return _CurveCount; }
            set { _CurveCount = value; }
        }
        private double _FileStartDepth; //起始深度
        /// <summary>
        /// 起始深度，只能是文件248开始位置读取，长度4字节，浮点型
        /// </summary>
        public double FileStartDepth
        {
            get { return _FileStartDepth; }
            set { _FileStartDepth = value; }
        }
        private double _FileEndDepth; //结束深度
        /// <summary>
        /// 结束深度，只能是文件252开始位置读取，长度4字节，浮点型
        /// </summary>
        public double FileEndDepth
        {
            get { return _FileEndDepth; }
            set { _FileEndDepth = value; }
        }
        private double _FileStepDepth;  //采样间隔
        /// <summary>
        /// 采样间隔，只能是文件256开始位置读取，长度4字节，浮点型
        /// </summary>
        public double FileStepDepth
        {
            get { return _FileStepDepth; }
            set { _FileStepDepth = value; }
        }
        /// <summary>
        /// Number of samples per curve in each data block, read as a float and used as the block
        /// size in the data layout.
        /// </summary>
        private double _FileStepNumber;  //点数
        /// <summary>
        /// 点数，只能是文件264开始位置读取，长度4字节，浮点型
        /// </summary>
        public double FileStepNumber
        {
            get { return _FileStepNumber; }
            set { _FileStepNumber = value; }
        }

        /// <summary>
        /// One name per curve, each read as 4 bytes; the order matches the data columns after
        /// DEPTH.
        /// </summary>
        private string[] _CurveName;
        /// <summary>
        /// 曲线名，从文件168开始位置读取，长度4字节，字符型
        /// </summary>
        public string[] CurveName
        {
            get { return _CurveName; }
            set { _CurveName = value; }
        }
        #endregion

        #region IFileAnalysiser 成员

        /// <summary>
        /// 读取指定文件名的716文件中数据
        /// </summary>
        /// <param name="fName">716文件名</param>
        /// <returns></returns>
        public DataTable ReadDataFromFile(String fName)
        {
            // ReadHeaderFromFile reports its own errors and does not throw, so after a failed
            // header read the data read still runs with whatever values the properties already
            // held.
            try
            {
                DataTable myTable = new DataTable(); //新建一个临时的数据表

                ////读取716文件头中的各参数
                this.ReadHeaderFromFile(fName);

                ////把文件中的曲线数据读取出来，存入myTable数据表中
                myTable = this.ReadDataFromFile(fName, FileStartDepth, FileEndDepth);

                myTable.TableName = Path.GetFileName(fName);

                return myTable;
            }
            catch (Exception e) //捕获异常的代码块
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }
        /// <summary>
        /// 读取指定文件名的716文件中指定深度段及指定曲线名行数据
        /// </summary>
        /// <param name="fName">716文件名</param>
        /// <param name="startDepth">起始深度</param>
        /// <param name="endDepth">结束深度</param>
        /// <returns></returns>
        public DataTable ReadDataFromFile(String fName, double startDepth, double endDepth)
        {
            if (fName.ToString() == "") //判断解释成果文件是否存在的代码
            {
                MessageBox.Show("716文件解析错误：716文件名不存在，请检查！");
                return null;
            }
            try
            {
                DataTable myTable = new DataTable(); //新建一个临时的数据表
                myTable.TableName = Path.GetFileName(fName);
                FileStream FS = new FileStream(fName, FileMode.Open, FileAccess.Read);

                //为表myTable添加首列
                myTable.Columns.Add("DEPTH", Type.GetType("System.Single"));  //把行深度列添加到表的首部

                //为表myTable添加列
                for (int i = 0; i < CurveCount; i++)
                {
                    string s = CurveName[i];
                    // A repeated curve name gets its index appended, so a second "GR" at index 3
                    // becomes column "GR3".
                    if (myTable.Columns.Contains(s))
                        myTable.Columns.Add(s + i.ToString(), Type.GetType("System.Single"));
                    else
                        myTable.Columns.Add(s, Type.GetType("System.Single"));  //把解释曲线数据列添加到表尾部
                }


                //把解释成果文件中的数据填入myTable表中
                int rowNumber;
                // The count of data blocks comes from the header depths, not the startDepth and
                // endDepth arguments, which only filter rows. Example: start 1000, end 1009.875,
                // step 0.125 and 8 points per block give (79 + 1) / 8 = 10 blocks; 81 samples
                // would give 10.125, rounded up to 11.
                rowNumber = Convert.ToInt32(Math.Ceiling(((FileEndDepth - FileStartDepth) / FileStepDepth + 1) / FileStepNumber));
                for (int r = 0; r < rowNumber; r++) //行主要是一个交错存储的深度点
                {
                    // Convert.ToInt32 rounds the float point count to the nearest integer.
                    for (int s = 0; s < Convert.ToInt32(FileStepNumber); s++) //采样点数
                    {
                        float depth;
                        // Depth of sample s in block r. With the numbers above, r = 1 and s = 5
                        // give 1000 + 0.125 × 8 × 1 + 0.125 × 5 = 1001.625.
                        depth = Convert.ToSingle(FileStartDepth + FileStepDepth * FileStepNumber * r + FileStepDepth * s);
                        // Samples above the requested start are skipped one by one, so the outer
                        // loop still walks the earlier blocks.
                        if (depth < Convert.ToSingle(startDepth)) continue; //跳过起始深度以上的采样点
                        // The first sample past endDepth breaks only the inner loop. Every later
                        // block then breaks on its first sample, because depths keep increasing.
                        if (depth <= endDepth)
                        {
                            DataRow newDataRow = myTable.NewRow();
                            newDataRow[0] = depth;

                            for (int c = 0; c < CurveCount; c++) //列
                            {
                                // Data starts at byte 512. Each block stores all samples of curve
                                // 0, then all of curve 1, and so on, 4 bytes each. With 8 points
                                // and 3 curves, r = 1, c = 2, s = 5 gives 512 + 64 + 20 + 96 =
                                // 692.
                                int addr = Convert.ToInt32(512 + c * FileStepNumber * 4 + s * 4 + r * FileStepNumber * CurveCount * 4);
                                // Each value is fetched with its own seek and 4-byte read through
                                // FloatOut.
                                newDataRow[c + 1] = FloatOut(FS, addr);
                            }
                            myTable.Rows.Add(newDataRow);
                        }
                        else break;
                    }
                }

                FS.Close();
                return myTable;
            }
            catch (Exception e) //捕获异常的代码块
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }

        /// <summary>
        /// 读取指定文件名的716文件头信息
        /// </summary>
        /// <param name="fName">716文件名</param>
        public void ReadHeaderFromFile(String fName)
        {
            // An empty name only shows a message, so the properties keep their earlier values.
            if (fName.ToString() == "") //判断解释成果文件是否存在的代码
            {
                MessageBox.Show("716文件解析错误：解析716文件头发生错误，716文件名不存在，请检查！");
            }
            else
            {
                try
                {
                    FileStream FS = new FileStream(fName, FileMode.Open, FileAccess.Read);

                    //获取埋存号信息
                    ID = FloatOut(FS, 0);  //埋存号

                    //获取公司名行信息
                    UnitName = StrOut(FS, 4, 80);  //公司名称  
                                               
                    //获取井名行信息
                    WellName = StrOut(FS, 84, 80);  //井名

                    //获取曲线个曲线信息
                    CurveCount = IntOut(FS, 164);  //曲线个数

                    //获取曲线名信息
                    string[] s = new string[CurveCount];
                    // The first 20 names fill bytes 168 to 247, just before the depth fields at
                    // 248. Any further names start at 276, so i = 21 reads from 280.
                    for (int i = 0; i < CurveCount; i++)
                    {
                        // With CurveCount zero or negative the loop does not run and CurveName
                        // becomes an empty array, because the array is sized before the loop.
                        int address = 0;
                        if (i < 20)
                        {
                            address = 168 + i * 4; //曲线名
                        }
                        else
                        {
                            address = 276 + (i - 20) * 4; //曲线名
                        }
                        s[i] = StrOut(FS, address, 4);  //把曲线名行信息分别存储到各解析的数组中
                    }
                    CurveName = s;

                    //获取起始、结束、采样间隔等信息
                    FileStartDepth = FloatOut(FS, 248);  //起始深度信息
                    FileEndDepth = FloatOut(FS, 252);  //结束深度信息
                    FileStepDepth = FloatOut(FS, 256);  //采样间隔信息
                    // The point count is read from 264; the four bytes at 260 are not read.
                    FileStepNumber = FloatOut(FS, 264);  //点数信息

                    FS.Close();
                }
                catch (Exception e) //捕获异常的代码块
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        /// <summary>
        /// 读取解释成果文件流的指定位置字符信息数据
        /// </summary>
        /// <param name="FS"></param>
        /// <param name="FSeek"></param>
        /// <param name="FCount"></param>
        /// <returns></returns>
        private string StrOut(FileStream FS, int FSeek, int FCount)
        {
            if (FS == null) //判断解释成果文件流是否存在的代码
            {
                MessageBox.Show("716文件解析错误：716文件流不存在，请检查！");
                return "";
            }
            try
            {
                string s = "";
                byte[] buffer = new byte[FCount];
                FS.Seek(FSeek, SeekOrigin.Begin);
                FS.Read(buffer, 0, FCount);
                // Bytes are decoded with the platform's default encoding, so non-ASCII names
                // depend on the machine's code page.
                s = System.Text.Encoding.Default.GetString(buffer);  //获取字符串
                // Null padding is stripped first, then ordinary whitespace, so a name padded with
                // both becomes bare text.
                s = s.Trim('\0');
                s = s.Trim();
                return s;
            }
            catch (Exception e) //捕获异常的代码块
            {
                MessageBox.Show(e.Message);
                return "";
            }
        }

        /// <summary>
        /// Reads a signed 16-bit value at FSeek; the result is widened to int, so values above
        /// 32767 in the raw bytes come back negative.
        /// </summary>
        private int IntOut(FileStream FS, int FSeek)  //读取解释成果文件尾指定位置整形数据
        {
            if (FS == null) //判断解释成果文件流是否存在的代码
            {
                MessageBox.Show("716文件解析错误：716文件流不存在，请检查！");
                return 0;
            }
            try
            {
                byte[] buffer = new byte[2];
                FS.Seek(FSeek, SeekOrigin.Begin);
                FS.Read(buffer, 0, 2);

                byte t;

                // Swapping the two bytes turns the stored high-byte-first order into the order
                // BitConverter expects on a little-endian machine.
                t = buffer[0];

                buffer[0] = buffer[1];

                buffer[1] = t;

                return BitConverter.ToInt16(buffer, 0);
            }
            catch (Exception e) //捕获异常的代码块
            {
                MessageBox.Show(e.Message);
                return 0;
            }
        }

        /// <summary>
        /// Reads a 4-byte single-precision value at FSeek, used for the ID, the header depths and
        /// every curve sample.
        /// </summary>
        private float FloatOut(FileStream FS, int FSeek)  //读取解释成果文件尾指定位置浮点数据
        {
            if (FS == null) //判断解释成果文件流是否存在的代码
            {
                MessageBox.Show("716文件解析错误：716文件流不存在，请检查！");
                return 0f;
            }
            try
            {
                byte[] buffer = new byte[4];
                FS.Seek(FSeek, SeekOrigin.Begin);
                FS.Read(buffer, 0, 4);

                byte t;

                // The full reversal swaps bytes 0 and 3, then 1 and 2, so bytes stored as b0 b1 b2
                // b3 are decoded as b3 b2 b1 b0.
                t = buffer[0];
                buffer[0] = buffer[3];
                buffer[3] = t;
                t = buffer[1];
                buffer[1] = buffer[2];
                buffer[2] = t;


                return BitConverter.ToSingle(buffer, 0);
            }
            catch (Exception e) //捕获异常的代码块
            {
                MessageBox.Show(e.Message);
                return 0f;
            }
        }
        #endregion
    }
}
