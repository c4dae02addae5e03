/*
 * Holds a file path as text; WithoutExtension rebuilds it from its folder and bare file name, so
 * "C:\data\a.b.csv" gives "C:\data\a.b".
 */
using System.IO;
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// ファイルのパスです。
    /// </summary>
    public class FilePathElement : StringValueBaseElement
    {
        public FilePathElement() { }
        public FilePathElement(string value) : base(value) { }

        /// <summary>
        /// 拡張子を除いたパス（フォルダはそのまま）
        /// </summary>
        public string WithoutExtension { get => Path.Combine(Path.GetDirectoryName(this.Value), Path.GetFileNameWithoutExtension(this.Value)); }
    }
}
