using System.IO;

namespace Privizo.Files
{
    public class SqliteTemplateLoader
    {
        public Stream Load(string templateFileName)
        {
            string fileName = "Privizo.Files.SqliteTemplate." + templateFileName;
            return this.GetType().Assembly.GetManifestResourceStream(fileName);
        }

    }
}
