namespace Privizo.Common
{
    /// <summary>
    /// 端数数量の丸め方
    /// </summary>
    public enum HasuuSuuryoMarumeType
    {
        NONE,
        SISYA_GONYU,
        KIRI_SUTE,
        KIRI_AGE,
    }
}
