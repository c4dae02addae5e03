/*
 * Gives an empty database of one master file kind: the schema script embedded under the file's
 * name (SqliteTemplates/<name>.sql) is run on a new SQLite file, whose bytes are returned.
 */
using System.Data.SQLite;
using System.IO;

namespace Privizo.SQLite.SqliteTemplates
{
    public class SqliteTemplateLoader
    {
        public Stream Load(string templateFileName)
        {
            string fileName = "Privizo.SQLite.SqliteTemplates." + Path.GetFileNameWithoutExtension(templateFileName) + ".sql";
            string script;
            using (var reader = new StreamReader(this.GetType().Assembly.GetManifestResourceStream(fileName)))
            {
                script = reader.ReadToEnd();
            }

            string path = Path.GetTempFileName();
            try
            {
                using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = path }.ToString()))
                using (var command = connection.CreateCommand())
                {
                    connection.Open();
                    command.CommandText = script;
                    command.ExecuteNonQuery();
                }

                SQLiteConnection.ClearAllPools();
                return new MemoryStream(File.ReadAllBytes(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
