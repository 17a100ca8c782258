using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;

using Renvetec.DataAccessLayer.Repositories;
using Renvetec.DataAccessLayer.Model;

using Renvetec.Models.Schema;
using ServiceStack;

namespace Renvetec.DataAccessLayer.Migrations
{
	public abstract class MigrationTask
	{
		/// <summary>
		/// Shared by every task and filled lazily by Init; GetSqlType reads it, so it must be
		/// filled before any helper runs.
		/// </summary>
		private static Dictionary<Type, string> _sqlTypes;

		protected Repository Repository
		{
			get;
			private set;
		}

		public abstract bool SetVersion { get; }

		public abstract int DbVersion { get; }

		/// <summary>
		/// Init runs before the subclass work so GetSqlType finds the map, and Repository is set so
		/// every helper has a context.
		/// </summary>
		public void DoWork(Repository repository)
		{
			Init();
			Repository = repository;
			DoWork();
		}

		protected abstract void DoWork();

		private void Init()
		{
			if (_sqlTypes != null)
			{
				return;
			}

			_sqlTypes = new Dictionary<Type, string>()
            {
                { typeof(Guid), "UNIQUEIDENTIFIER" },
				{ typeof(string), "TEXT" },
				{ typeof(byte), "INTEGER" },
				{ typeof(Int16), "INTEGER" },
				{ typeof(Int32), "INTEGER" },
				{ typeof(Int64), "INTEGER" },
				{ typeof(Boolean), "BOOLEAN" },
				{ typeof(float), "REAL" },
				{ typeof(double), "REAL" },
				{ typeof(DateTime), "DATETIME" },
			};
		}

		#region Create table

		/// <summary>
		/// Key properties get PRIMARY KEY NOT NULL and ignore other attributes. Other properties
		/// may get NOT NULL from Required and DEFAULT(value) from DefaultValue, with enum defaults
		/// written as integers: a default enum member with value 2 gives DEFAULT(2).
		/// </summary>
		protected void CreateTable<T>()
		{
            Type type = typeof(T);
			PropertyInfo[] properties = type.GetProperties();

			string nameTable = type.Name;
			TableAttribute table = type.GetCustomAttribute<TableAttribute>();
			if (table != null && table.Name != null)
			{
				nameTable = table.Name;
			}

            List<ColumnData> datas = new List<ColumnData>();
            foreach (var property in properties)
            {
                List<string> constraints = new List<string>();

				KeyAttribute key = property.GetCustomAttribute<KeyAttribute>();
                if (key != null)
                {
                    constraints.Add("PRIMARY KEY");
                    constraints.Add("NOT NULL");
                }
				else
				{
					RequiredAttribute required = property.GetCustomAttribute<RequiredAttribute>();
					if (required != null)
					{
						constraints.Add("NOT NULL");
					}

					DefaultValueAttribute defaultValue = property.GetCustomAttribute<DefaultValueAttribute>();
					if (defaultValue != null)
					{
						constraints.Add("DEFAULT(" + (defaultValue.Value is Enum ? Convert.ToInt64(defaultValue.Value) : defaultValue.Value) + ")");
					}
				}

                datas.Add(new ColumnData(property.Name, GetSqlType(property.PropertyType), constraints.ToArray()));
            }

			AlterTableAddColumn(nameTable, datas.ToArray());

			foreach (PropertyInfo property in properties)
			{
				TriggerOnDeleteCascade trigger = property.GetCustomAttribute<TriggerOnDeleteCascade>();
				if (trigger != null && nameTable != null && trigger.TableReference != null && trigger.TableReferenceKey != null)
				{
					// For example, table Video, reference Item and property ItemId give the
					// trigger Video_Item_ItemId. Before each Item row is deleted, it removes the
					// Video rows whose ItemId equals that row's key column.
					string nameTrigger = $"{nameTable}_{trigger.TableReference}_{property.Name}";

					string sql = $"CREATE TRIGGER IF NOT EXISTS [{nameTrigger}] BEFORE DELETE ON [{trigger.TableReference}] FOR EACH ROW BEGIN DELETE FROM [{nameTable}] WHERE OLD.[{trigger.TableReferenceKey}] = [{property.Name}]; END";
					Repository.Entities.ExecuteSqlCommand(sql);
				}
			}
		}

		/// <summary>
		/// Nullable&lt;T&gt; maps like T; types not in the map fall back to the upper-cased type
		/// name, so a type named Status becomes STATUS.
		/// </summary>
		private string GetSqlType(Type propertyType)
		{
			if (propertyType.IsNullableType())
			{
				propertyType = Nullable.GetUnderlyingType(propertyType);
			}

			if (!_sqlTypes.ContainsKey(propertyType))
			{
				return propertyType.Name.ToUpperInvariant();
			}
			return _sqlTypes[propertyType];
		}

		#endregion

		#region create or alter table

		private class ColumnData
		{
			public string Column;
			public string Type;
			public string[] Constraints;

			public ColumnData(string column, string type, params string[] constraints)
			{
				Column = column;
				Type = type;
				Constraints = constraints;
			}
		}

		/// <summary>
		/// Existing columns are matched by exact name and never altered. A new column keeps NOT
		/// NULL and PRIMARY KEY only when it also has a DEFAULT, because SQLite's ADD COLUMN cannot
		/// add a NOT NULL column without a default. So NOT NULL alone is dropped, while NOT NULL
		/// plus DEFAULT(0) are both kept.
		/// </summary>
		private void AlterTableAddColumn(string table, params ColumnData[] columns)
		{
			string sql = $"PRAGMA table_info({table})";
			TableInfo[] columnsInfo = Repository.Entities.Database.SqlQuery<TableInfo>(sql).ToArray();

			if (columnsInfo.Length == 0)
			{
				CreateTable(table, columns);
				return;
			}

			foreach (ColumnData data in columns)
			{
				bool anyColumn = columnsInfo.Any(k => k.Name == data.Column);
				if (anyColumn)
				{
					continue;
				}

				string[] addConstraints = data.Constraints;
				if (addConstraints != null && !addConstraints.Any(k => k.StartsWith("DEFAULT(")))
				{
					addConstraints = addConstraints.Where(k => k != "NOT NULL" && k != "PRIMARY KEY").ToArray();
				}

				string constraints = string.Empty;
				if (addConstraints != null && addConstraints.Length > 0)
				{
					constraints = string.Join(" ", addConstraints);
				}

				sql = $"ALTER TABLE [{table}] ADD COLUMN [{data.Column}] {data.Type} {constraints};";

				Repository.Entities.ExecuteSqlCommand(sql);
			}
		}

		private string CreateColumnForCreateTable(string column, string type, params string[] constraints)
		{
			string colConstraints = string.Empty;
			if (constraints != null && constraints.Length > 0)
			{
				colConstraints = string.Join(" ", constraints);
			}

			return $"[{column}] {type} {colConstraints}";
		}

		/// <summary>
		/// IF NOT EXISTS makes a repeat call do nothing.
		/// </summary>
		private void CreateTable(string table, params ColumnData[] columns)
		{
			string joinCols = string.Empty;
			if (columns != null && columns.Length > 0)
			{
				joinCols = string.Join(", ",
					columns.Select(k => CreateColumnForCreateTable(k.Column, k.Type, k.Constraints)));
			}

			string sql = $"CREATE TABLE IF NOT EXISTS [{table}] ({joinCols});";

			Repository.Entities.ExecuteSqlCommand(sql);
		}

		private void DropTable(string tableName)
		{
			string sql = "DROP TABLE IF EXISTS [" + tableName + "]";
			Repository.Entities.ExecuteSqlCommand(sql);
		}
		#endregion

		public void AlterTableCreateIndexColumn(string indexName, string table, params string[] columns)
		{
			// Column names are bracketed, but the index name is inserted as given.
			string sql = $"CREATE INDEX IF NOT EXISTS {indexName} ON [{table}]  ({string.Join(", ", columns.Select(k => "[" + k + "]"))});";
			Repository.Entities.ExecuteSqlCommand(sql);
		}

		/// <summary>
		/// Runs the text unchanged through the same context as the other helpers.
		/// </summary>
		public void LaunchSqlRequest(string sqlRequest)
		{
			Repository.Entities.ExecuteSqlCommand(sqlRequest);
		}
	}
}
