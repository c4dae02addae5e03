/*
 * Part of the stand-in web API (see WebApiServer.cs). Reads the master data for one route from the
 * MariaDB master database through Privizo.MariaDB's DAOs: for each entity of the reply it calls the
 * DAO named after the entity (XEntity -> XDao) with the request's keys matched to the DAO's
 * parameters by name, keeps the rows whose key columns equal the request's keys, and maps the
 * DB entities onto the Privizo.WebAPI.Entities twins of the same name.
 */
using AutoMapper;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.Dao.Bases;
using Privizo.WebAPI.Entities;
using Privizo.WebAPI.Entities.Licenses;
using Privizo.WebAPI.Entities.Notifications;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Privizo.WebApi
{
    public class MasterReader
    {
        /// <summary>Tables whose DAO has no SELECT: read with parameterized SQL of our own.</summary>
        private static readonly Dictionary<string, string> tablesWithoutSelect = new Dictionary<string, string>
        {
            ["CorrectionConstantValue"] = "M_CorrectionConstantValues",
            ["CorrectionInputValue"] = "M_CorrectionInputValues",
            ["CorrectionRoundSetting"] = "M_CorrectionRoundSettings",
            ["CorrectionSelectionValue"] = "M_CorrectionSelectionValues",
            ["CorrectionTableSelectionValue"] = "M_CorrectionTableSelectionValues",
            ["BasicUnitPriceRoundSetting"] = "M_BasicUnitPriceRoundSettings",
        };

        private static readonly Assembly mariaDB = typeof(BaseDao).Assembly;

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            var enumMaps = new HashSet<(Type, Type)>();
            foreach (var type in typeof(CommonColumnEntity).Assembly.GetTypes().Where(t => t.IsClass && t.Name.EndsWith("Entity")))
            {
                var dbType = DBEntityType(type);
                if (dbType == null)
                {
                    continue;
                }
                cfg.CreateMap(dbType, type);
                // A number column read into an enum of Privizo.Types.
                foreach (var property in type.GetProperties().Where(p => p.PropertyType.IsEnum))
                {
                    var source = dbType.GetProperty(property.Name)?.PropertyType;
                    if (source != null && source.IsPrimitive && enumMaps.Add((source, property.PropertyType)))
                    {
                        cfg.CreateMap(source, property.PropertyType).ConvertUsing(typeof(EnumConverter<,>).MakeGenericType(source, property.PropertyType));
                    }
                }
            }
        }).CreateMapper();

        private sealed class EnumConverter<TSource, TEnum> : ITypeConverter<TSource, TEnum>
        {
            public TEnum Convert(TSource source, TEnum destination, ResolutionContext context)
            {
                return (TEnum)Enum.ToObject(typeof(TEnum), source);
            }
        }

        private readonly string connectionString;

        public MasterReader(string connectionString)
        {
            this.connectionString = connectionString;
        }

        private MySqlConnection Open()
        {
            var connection = new MySqlConnection(this.connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Reads the reply of type <paramref name="type"/>: a list of entities, a result entity
        /// holding several lists, or one entity.
        /// </summary>
        public object Read(string area, Type type, IDictionary<string, string> keys)
        {
            using (var connection = this.Open())
            {
                var element = ElementType(type);
                if (element != null)
                {
                    return ToList(element, this.Rows(connection, area, element, keys, null));
                }
                if (!type.Name.EndsWith("ResultEntity"))
                {
                    return this.Rows(connection, area, type, keys, null).FirstOrDefault();
                }
                var result = Activator.CreateInstance(type);
                var loaded = new List<object>();
                foreach (var property in type.GetProperties())
                {
                    if (property.PropertyType == typeof(string))
                    {
                        property.SetValue(result, Key(keys, property.Name));
                        continue;
                    }
                    var entityType = ElementType(property.PropertyType) ?? property.PropertyType;
                    var rows = this.Rows(connection, area, entityType, keys, loaded).ToList();
                    loaded.AddRange(rows);
                    property.SetValue(result, property.PropertyType == entityType ? rows.FirstOrDefault() : ToList(entityType, rows));
                }
                return result;
            }
        }

        /// <summary>License/GetLicenseDistrict: the licence district of a product key, its orderers, their districts and revisions.</summary>
        public LicenseDistrictEntity ReadLicenseDistrict(string productKey)
        {
            using (var connection = this.Open())
            {
                var link = new LicenseToLicenseDistrictDao(connection).Select().FirstOrDefault(l => l.ProductKey == productKey);
                if (link == null)
                {
                    return null;
                }
                var district = mapper.Map<LicenseDistrictEntity>(new LicenseDistrictDao(connection).Select().First(d => d.LicenseDistrictCode == link.LicenseDistrictCode));
                var orderers = mapper.Map<List<OrdererEntity>>(new OrdererDao(connection).Select(link.LicenseDistrictCode));
                foreach (var orderer in orderers)
                {
                    var districts = mapper.Map<List<UnitPriceDistrictEntity>>(new UnitPriceDistrictDao(connection).Select(orderer.OrdererCode));
                    foreach (var unitPriceDistrict in districts)
                    {
                        unitPriceDistrict.UnitPriceYears = mapper.Map<List<UnitPriceYearsEntity>>(new UnitPriceYearsDao(connection).Select(unitPriceDistrict.UnitPriceDistrictCode));
                    }
                    orderer.UnitPriceDistricts = districts;
                }
                district.Orderers = orderers;
                return district;
            }
        }

        /// <summary>Notification/GetNotifications: the notices linked to a product key.</summary>
        public IList<NotificationEntity> ReadNotifications(string productKey)
        {
            using (var connection = this.Open())
            {
                var linkDao = new NotificationToLicenseDao(connection);
                var notifications = new NotificationDao(connection).Select()
                    .Where(n => linkDao.Select(n.NotificationCode).Any(l => l.ProductKey == productKey));
                return mapper.Map<List<NotificationEntity>>(notifications);
            }
        }

        private IEnumerable<object> Rows(MySqlConnection connection, string area, Type entityType, IDictionary<string, string> keys, List<object> loaded)
        {
            var dbType = DBEntityType(entityType);
            if (dbType == null)
            {
                return Enumerable.Empty<object>();
            }
            var name = dbType.Name.Substring(0, dbType.Name.Length - "DBEntity".Length);
            IEnumerable<object> rows;
            if (tablesWithoutSelect.TryGetValue(name, out var table))
            {
                rows = SelectTable(connection, table, area, dbType, keys);
            }
            else
            {
                var daoType = mariaDB.GetType("Privizo.MariaDB.Dao." + name + "Dao");
                var dao = Activator.CreateInstance(daoType, connection);
                rows = this.CallSelect(dao, dbType, keys, loaded);
            }
            return rows.Where(row => Matches(row, area, keys)).Select(row => mapper.Map(row, dbType, entityType)).ToList();
        }

        /// <summary>
        /// Calls the DAO's SELECT that takes the most of the request's keys. A parameter that no key
        /// gives is taken, one value at a time, from the rows read before for the same reply.
        /// </summary>
        private IEnumerable<object> CallSelect(object dao, Type dbType, IDictionary<string, string> keys, List<object> loaded)
        {
            var listType = typeof(IEnumerable<>).MakeGenericType(dbType);
            var select = dao.GetType().GetMethods()
                .Where(m => m.ReturnType == dbType || listType.IsAssignableFrom(m.ReturnType))
                .Select(m => new { Method = m, Arguments = m.GetParameters().Select(p => Argument(p, keys, loaded)).ToArray() })
                .Where(s => s.Arguments.All(a => a != null))
                .OrderByDescending(s => s.Arguments.Length).ThenBy(s => s.Method.Name.Length)
                .FirstOrDefault();
            if (select == null)
            {
                // A parameter that neither the keys nor the rows read before give: there is nothing to read.
                yield break;
            }
            var parameters = select.Method.GetParameters();
            var calls = new List<object[]> { new object[parameters.Length] };
            for (var i = 0; i < parameters.Length; i++)
            {
                calls = calls.SelectMany(call => select.Arguments[i].Select(value =>
                {
                    var next = (object[])call.Clone();
                    next[i] = Convert.ChangeType(value, parameters[i].ParameterType, CultureInfo.InvariantCulture);
                    return next;
                })).ToList();
            }
            foreach (var arguments in calls)
            {
                var result = select.Method.Invoke(dao, arguments);
                if (result is IEnumerable list)
                {
                    foreach (var row in list)
                    {
                        yield return row;
                    }
                }
                else if (result != null)
                {
                    yield return result;
                }
            }
        }

        /// <summary>The values a DAO parameter takes: the request key its name ends with, else the values of the rows read before.</summary>
        private static IList<object> Argument(ParameterInfo parameter, IDictionary<string, string> keys, List<object> loaded)
        {
            var key = keys.Keys.Where(k => parameter.Name.EndsWith(k, StringComparison.OrdinalIgnoreCase)).OrderByDescending(k => k.Length).FirstOrDefault();
            if (key != null)
            {
                return new object[] { keys[key] };
            }
            var column = char.ToUpperInvariant(parameter.Name[0]) + parameter.Name.Substring(1);
            var values = (loaded ?? new List<object>())
                .Select(row => row.GetType().GetProperty(column)?.GetValue(row))
                .Where(v => v != null).Distinct().ToList();
            return values.Count > 0 ? values : null;
        }

        private static IEnumerable<object> SelectTable(MySqlConnection connection, string table, string area, Type dbType, IDictionary<string, string> keys)
        {
            var parameters = new DynamicParameters();
            var conditions = new List<string>();
            foreach (var key in keys)
            {
                var column = KeyColumn(dbType, area, key.Key);
                if (column != null)
                {
                    conditions.Add(column.Name + " = @" + column.Name);
                    parameters.Add(column.Name, key.Value);
                }
            }
            if (dbType.GetProperty("Enabled") != null)
            {
                conditions.Add("Enabled = True");
            }
            var sql = "SELECT * FROM " + table + (conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : "");
            return connection.Query(dbType, sql, parameters);
        }

        /// <summary>A row matches when each key column it holds (Area + Key, or Key) equals the request's value.</summary>
        private static bool Matches(object row, string area, IDictionary<string, string> keys)
        {
            foreach (var key in keys)
            {
                var column = KeyColumn(row.GetType(), area, key.Key);
                if (column != null && Convert.ToString(column.GetValue(row), CultureInfo.InvariantCulture) != key.Value)
                {
                    return false;
                }
            }
            return true;
        }

        private static PropertyInfo KeyColumn(Type type, string area, string key)
        {
            var name = char.ToUpperInvariant(key[0]) + key.Substring(1);
            return type.GetProperty(area + name) ?? type.GetProperty(name);
        }

        private static string Key(IDictionary<string, string> keys, string name)
        {
            return keys.FirstOrDefault(k => string.Equals(k.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        private static Type DBEntityType(Type entityType)
        {
            var name = entityType.Name.Substring(0, entityType.Name.Length - "Entity".Length);
            return mariaDB.GetType("Privizo.MariaDB.DBEntities." + name + "DBEntity");
        }

        private static Type ElementType(Type type)
        {
            return type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type) ? type.GetGenericArguments()[0] : null;
        }

        private static IList ToList(Type element, IEnumerable<object> rows)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (var row in rows)
            {
                list.Add(row);
            }
            return list;
        }
    }
}
