using System;
using System.Data;

namespace JTQXPublic
{
    /// <summary>
    /// 文件解析接口，各类测井文件解析类共同实现
    /// </summary>
    public interface IFileAnalysiser
    {
        /// <summary>
        /// 读取指定文件名的文件中数据
        /// </summary>
        /// <param name="fName">文件名</param>
        /// <returns></returns>
        DataTable ReadDataFromFile(String fName);

        /// <summary>
        /// 读取指定文件名的文件中指定深度段数据
        /// </summary>
        /// <param name="fName">文件名</param>
        /// <param name="startDepth">起始深度</param>
        /// <param name="endDepth">结束深度</param>
        /// <returns></returns>
        DataTable ReadDataFromFile(String fName, double startDepth, double endDepth);

        /// <summary>
        /// 读取指定文件名的文件头信息
        /// </summary>
        /// <param name="fName">文件名</param>
        void ReadHeaderFromFile(String fName);
    }
}
