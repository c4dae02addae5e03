namespace Privizo.WebAPI.Entities.DataCollects
{
    /// <summary>
    /// Logエンティティ
    /// </summary>
    public class LogEntity
    {
        // プロダクトキー
        public string ProductKey { get; set; }

        // Log
        public string Log { get; set; }

    }
}
