/*
 * Small SQL helpers: bool to 0 or 1, quote doubling, and a LOAD DATA statement builder.
 */
namespace Privizo.MariaDB.Commons
{
    public static class QueryHelper
    {
        public static int ConvertBoolToInt(this bool value)
        {
            return value ? 1 : 0;
        }

        public static string EscapeSingleQuote(string value)
        {
            // Doubles each single quote, so O'Neil becomes O''Neil. A null value stays null
            // through ?.
            return value?.Replace("'", "''");
        }

        public static (string sql, object parameters) LoadDataLocalInfile(string tableName, string inFile)
        {
            // The table name is joined into the SQL text, while the file path is bound as @InFile.
            var sql = "LOAD DATA LOCAL INFILE @InFile INTO TABLE " + tableName
                + " FIELDS TERMINATED BY \",\" ENCLOSED BY '\"' LINES TERMINATED BY \"\\r\\n\"";
            return (sql, new { InFile = inFile });
        }
    }
}
