namespace Privizo.Types
{
    /// <summary>
    /// 歩掛と施工パッケージの機械労務材料タイプ
    /// </summary>
    public sealed class MachineLaborMaterialType
    {
        /// <summary>
        /// 歩掛と施工パッケージ明細の機械労務材料の種類の列挙型です。
        /// </summary>
        public enum EnumMachineLaborMaterialType
        {
            /// <summary>
            /// K
            /// </summary>
            K,

            /// <summary>
            /// K1
            /// </summary>
            K1,

            /// <summary>
            /// K2
            /// </summary>
            K2,

            /// <summary>
            /// K3
            /// </summary>
            K3,

            /// <summary>
            /// R
            /// </summary>
            R,

            /// <summary>
            /// R1
            /// </summary>
            R1,

            /// <summary>
            /// R2
            /// </summary>
            R2,

            /// <summary>
            /// R3
            /// </summary>
            R3,

            /// <summary>
            /// R4
            /// </summary>
            R4,

            /// <summary>
            /// Z
            /// </summary>
            Z,

            /// <summary>
            /// Z1
            /// </summary>
            Z1,

            /// <summary>
            /// Z2
            /// </summary>
            Z2,

            /// <summary>
            /// Z3
            /// </summary>
            Z3,

            /// <summary>
            /// Z4
            /// </summary>
            Z4,

            /// <summary>
            /// S
            /// </summary>
            S,

        }
    }
}
