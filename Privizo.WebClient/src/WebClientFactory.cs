/*
 * Creates any ConnectionBase type, carrying over this factory's product key and, only if one was
 * given, its root URL.
 */
namespace Privizo.WebClient
{
    /// <summary>
    /// 製品キーとルートURLを持つサーバ接続クラスを生成する
    /// </summary>
    public class WebClientFactory
    {
        private readonly string rootUrl;

        public WebClientFactory()
        {
        }

        public WebClientFactory(string rootUrl)
        {
            this.rootUrl = rootUrl;
        }

        public string ProductKey { get; set; }

        public T Create<T>() where T : ConnectionBase, new()
        {
            // ProductKey is copied at creation, so a later change on the factory doesn't reach
            // connections already made.
            var connection = new T { ProductKey = this.ProductKey };
            // When rootUrl is null, the connection keeps its PathBuilder's own RootUrl.
            if (this.rootUrl != null)
            {
                connection.PathBuilder.RootUrl = this.rootUrl;
            }
            return connection;
        }
    }
}
