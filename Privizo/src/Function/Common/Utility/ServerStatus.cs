/*
 * State of the web API server as the server check reports it.
 */
namespace Privizo.Function.Common.Utility
{
    /// <summary>
    /// サーバー状態
    /// </summary>
    public enum ServerStatus
    {
        None,
        Success,
        MaintenanceMode,
        Error,
        NotConnection,
    }
}
