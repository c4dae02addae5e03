/*
 * Drives a family of tables that share one name prefix entirely through reflection. Each DAO type
 * is looked up by name in the assembly of BaseDao as the namespace plus prefix, table and "Dao".
 * Its Select, Delete and insert methods are then called by name and argument count. Keys builds an
 * ordered key dictionary whose first five values become the positional arguments of Select and
 * Delete. Delete removes one code from every table. Duplicate reads all tables at a source key,
 * clears the destination codes found in the first table, and reinserts each row with the
 * destination key and new update stamps. Map builds entities from any object by matching member
 * names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 歩掛・機械運転・施工パッケージのように、年月・発注元分類・基準分類・コードで束ねた多数のテーブルを扱う読み込みモデルの共通処理。
    /// テーブルは DAO（Privizo.MariaDB.Dao.{名前}Dao）の Select(年,月,版,発注元分類,基準分類) / Delete(…, コード) / Insert / CopyInsert で扱います。
    /// </summary>
    internal sealed class PriceTableDataHelper
    {
        private const string DaoNamespace = "Privizo.MariaDB.Dao.";

        private readonly string prefix;
        /// <summary>
        /// The order matters: Duplicate collects codes only from tables[0]. An empty name resolves
        /// to the DAO named by the prefix alone, for example "Yardstick" plus "" gives
        /// YardstickDao.
        /// </summary>
        private readonly string[] tables;

        /// <param name="prefix">Yardstick / MachineOperation / ConstructionPackage</param>
        /// <param name="tables">本体（空文字）に続く付随テーブルの名前（DAO名から接頭辞とDaoを除いたもの）</param>
        public PriceTableDataHelper(string prefix, params string[] tables)
        {
            this.prefix = prefix;
            this.tables = tables;
        }

        /// <summary>
        /// エンティティを作り、元（Excelの構造体など）の同名のフィールド・プロパティ、キーと値、共通カラムを設定します。
        /// </summary>
        public static T Map<T>(object source, IDictionary<string, object> values, int userCode, DateTime now) where T : CommonColumnDBEntity, new()
        {
            // These defaults are set first. A source member with the same name can overwrite them,
            // and the values dictionary, applied last, overrides both.
            var entity = new T { Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now };
            if (source != null)
            {
                var type = source.GetType();
                foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
                {
                    // A public field is preferred over a property of the same name. A value is
                    // copied only when it is non-null and its runtime type fits the property. For
                    // example, a boxed int is skipped for a long property, because no conversion
                    // is attempted.
                    var field = type.GetField(property.Name);
                    var sourceProperty = type.GetProperty(property.Name);
                    var value = field != null ? field.GetValue(source) : sourceProperty?.GetValue(source);
                    if (value != null && property.PropertyType.IsInstanceOfType(value))
                    {
                        property.SetValue(entity, value);
                    }
                }
            }
            // The key values are applied after the copied members, so keys always win over source
            // members with the same name.
            Set(entity, values);
            return entity;
        }

        /// <summary>
        /// キー（年・月・版・発注元分類・基準分類）の値
        /// </summary>
        public Dictionary<string, object> Keys(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode, string code = null)
        {
            // KeyValues takes the first five values in this order as the leading arguments of
            // Select and Delete, so the order must follow the parameters of those DAO methods.
            var keys = new Dictionary<string, object>
            {
                [prefix + "Year"] = year,
                [prefix + "Month"] = month,
                [prefix + "Revision"] = revision,
                [prefix + "OrdererCategoryCode"] = ordererCategoryCode,
                [prefix + "StandardCategoryCode"] = standardCategoryCode,
            };
            // The code is added as a sixth entry, so KeyValues ignores it, while Set still writes
            // it into entities through the prefix plus "Code" property.
            if (code != null)
            {
                keys[prefix + "Code"] = code;
            }
            return keys;
        }

        /// <summary>
        /// 指定コードのデータを全テーブルから削除します。
        /// </summary>
        public void Delete(MySqlConnection connection, Dictionary<string, object> keys, string code)
        {
            // Each table's Delete receives the five key values followed by the code, so every DAO
            // in the family needs a public Delete with exactly six parameters.
            foreach (var table in tables)
            {
                var dao = Dao(connection, table);
                Invoke(dao, "Delete", KeyValues(keys).Concat(new object[] { code }).ToArray());
            }
        }

        /// <summary>
        /// コピー元の年月・分類の全データを貼り付け先に複製します（貼り付け先の同じコードのデータは置き換え）。
        /// </summary>
        public void Duplicate(MySqlConnection connection, Dictionary<string, object> source, Dictionary<string, object> dest, int userCode, DateTime now)
        {
            // Rows of every table are read into memory before any delete, so the later deletes at
            // the destination cannot change what gets copied.
            var rows = tables.ToDictionary(table => table, table => ((IEnumerable)Invoke(Dao(connection, table), "Select", KeyValues(source))).Cast<CommonColumnDBEntity>().ToList());
            // Codes are taken only from the first table's rows. The foreach casts each value to
            // string, so a code property that holds a non-string value throws
            // InvalidCastException.
            foreach (string code in rows[tables[0]].Select(x => x.GetType().GetProperty(prefix + "Code").GetValue(x)).Distinct())
            {
                Delete(connection, dest, code);
            }
            foreach (var table in tables)
            {
                var dao = Dao(connection, table);
                // The first of CopyInsert, Insert or InsertOnDuplicateKeyUpdate that exists is
                // used. GetMethod by name alone throws AmbiguousMatchException if the chosen name
                // is overloaded.
                var insert = dao.GetType().GetMethod("CopyInsert") ?? dao.GetType().GetMethod("Insert") ?? dao.GetType().GetMethod("InsertOnDuplicateKeyUpdate");
                foreach (var row in rows[table])
                {
                    // Set overwrites the key properties on the row objects just read, so those
                    // rows now carry the destination key and must not be reused as source data.
                    Set(row, dest);
                    row.UpdateUserCode = userCode;
                    row.UpdateTimestamp = now;
                    insert.Invoke(dao, new object[] { row });
                }
            }
        }

        /// <summary>
        /// 指定テーブルのDAO
        /// </summary>
        public object Dao(MySqlConnection connection, string table)
        {
            // Passing true makes a missing DAO type throw instead of returning null.
            // CreateInstance then needs a public constructor that takes the connection.
            var type = typeof(Privizo.MariaDB.Dao.Bases.BaseDao).Assembly.GetType(DaoNamespace + prefix + table + "Dao", true);
            return Activator.CreateInstance(type, connection);
        }

        /// <summary>
        /// Take(5) drops the optional code entry so that only the key arguments are passed.
        /// </summary>
        private static object[] KeyValues(Dictionary<string, object> keys) => keys.Values.Take(5).ToArray();

        private static object Invoke(object dao, string name, object[] arguments)
        {
            // Single throws when no public method, or more than one, matches both the name and the
            // argument count.
            var method = dao.GetType().GetMethods().Single(m => m.Name == name && m.GetParameters().Length == arguments.Length);
            try
            {
                return method.Invoke(dao, arguments);
            }
            catch (TargetInvocationException ex)
            {
                // The DAO's own exception is rethrown with its original stack trace instead of the
                // TargetInvocationException wrapper. The throw that follows is not reached when
                // Throw succeeds.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private static void Set(object entity, IDictionary<string, object> values)
        {
            // A null dictionary is treated as empty, and keys with no matching property are
            // skipped. A value of the wrong type makes SetValue throw.
            foreach (var value in values ?? new Dictionary<string, object>())
            {
                entity.GetType().GetProperty(value.Key)?.SetValue(entity, value.Value);
            }
        }
    }
}
