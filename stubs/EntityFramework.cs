// Stand-in for Entity Framework: maps entities by their Edm attributes and runs parameterised SQL through DbProviderFactories.
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Data.EntityClient;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace System.Data { public enum EntityState { Detached, Unchanged, Added, Deleted, Modified } }

namespace System.Data.EntityClient
{
	public sealed class EntityConnection
	{
		public EntityConnection(string connectionString)
		{
			// Only the text after the first '=' is used, as the name of a configured connection
			// string whose provider and string serve directly as the store connection. The real
			// EntityConnection also needs model metadata.
			var settings = ConfigurationManager.ConnectionStrings[connectionString.Split('=')[1]];
			StoreConnection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
			StoreConnection.ConnectionString = settings.ConnectionString;
		}

		public DbConnection StoreConnection { get; }
	}
}

namespace System.Data.Objects.DataClasses
{
	public sealed class EdmEntityTypeAttribute : Attribute { public string NamespaceName { get; set; } public string Name { get; set; } }
	public sealed class EdmScalarPropertyAttribute : Attribute { public bool EntityKeyProperty { get; set; } public bool IsNullable { get; set; } }

	[DataContract(IsReference = true)]
	public abstract class StructuralObject { protected static T SetValidValue<T>(T value, bool isNullable = true) => value; }

	[DataContract(IsReference = true)]
	public abstract class EntityObject : StructuralObject
	{
		internal HashSet<string> modified;
		public EntityState EntityState { get; internal set; }
		protected void ReportPropertyChanging(string property) { }

		protected void ReportPropertyChanged(string property)
		{
			if (EntityState == EntityState.Unchanged || EntityState == EntityState.Modified)
			{
				EntityState = EntityState.Modified;
				modified.Add(property);
			}
		}
	}
}

namespace System.Data.Objects
{
	public class ObjectContext
	{
		private readonly DbConnection connection;
		private readonly List<EntityObject> tracked = new List<EntityObject>();

		public ObjectContext(string connectionString, string defaultContainerName) : this(new EntityConnection(connectionString), defaultContainerName) { }
		/// <summary>
		/// The store connection is opened here and stays open, whereas the real ObjectContext opens
		/// it only around each query or save.
		/// </summary>
		public ObjectContext(EntityConnection connection, string defaultContainerName) => (this.connection = connection.StoreConnection).Open();
		/// <summary>
		/// The query string is ignored and the whole table is read, where the real method parses it
		/// as Entity SQL.
		/// </summary>
		public ObjectQuery<T> CreateQuery<T>(string queryString) => new ObjectQuery<T>(Read<T>());
		public void AddObject(string entitySetName, object entity) => Track((EntityObject)entity, EntityState.Added);
		public void Attach(EntityObject entity) => Track(entity, EntityState.Unchanged);
		/// <summary>
		/// No check that the entity is tracked, unlike the real DeleteObject, which throws for a
		/// detached entity.
		/// </summary>
		public void DeleteObject(object entity) => ((EntityObject)entity).EntityState = EntityState.Deleted;

		private void Track(EntityObject entity, EntityState state)
		{
			entity.EntityState = state;
			entity.modified = new HashSet<string>();
			tracked.Add(entity);
		}

		// One transaction: a change that touches no row undoes them all.
		public int SaveChanges()
		{
			var pending = tracked.Where(e => e.EntityState != EntityState.Unchanged).ToList();
			using (var transaction = connection.BeginTransaction())
			{
				foreach (var entity in pending)
				{
					var command = connection.CreateCommand();
					var columns = Columns(entity.GetType());
					string Value(PropertyInfo column) => Parameter(command, column.GetValue(entity));
					string table = entity.GetType().GetCustomAttribute<EdmEntityTypeAttribute>().Name;
					string Key() => $" WHERE {columns[0].Name} = {Value(columns[0])}";
					command.CommandText = entity.EntityState == EntityState.Added
						? $"INSERT INTO {table} ({string.Join(", ", columns.Select(c => c.Name))}) VALUES ({string.Join(", ", columns.Select(Value))})"
						: entity.EntityState == EntityState.Deleted ? "DELETE FROM " + table + Key()
						: $"UPDATE {table} SET {string.Join(", ", columns.Where(c => entity.modified.Contains(c.Name)).Select(c => c.Name + " = " + Value(c)))}{Key()}";
					command.Transaction = transaction;
					if (command.ExecuteNonQuery() != 1) throw new DataException("Store update, insert, or delete statement affected an unexpected number of rows (0).");
				}
				transaction.Commit();
			}
			// Saved entities keep their Added, Modified or Deleted state, unlike the real
			// SaveChanges, which accepts the changes afterwards.
			return pending.Count;
		}

		private IEnumerable<T> Read<T>()
		{
			var command = connection.CreateCommand();
			command.CommandText = "SELECT * FROM " + typeof(T).GetCustomAttribute<EdmEntityTypeAttribute>().Name;
			using (var reader = command.ExecuteReader())
				while (reader.Read())
				{
					var entity = Activator.CreateInstance<T>();
					foreach (var column in Columns(typeof(T)))
						column.SetValue(entity, reader[column.Name] is DBNull ? null : Convert.ChangeType(reader[column.Name], column.PropertyType));
					yield return entity;
				}
		}

		internal static PropertyInfo[] Columns(Type type) => type.GetProperties().Where(p => p.IsDefined(typeof(EdmScalarPropertyAttribute)))
			.OrderBy(p => !p.GetCustomAttribute<EdmScalarPropertyAttribute>().EntityKeyProperty).ToArray();

		private static string Parameter(DbCommand command, object value)
		{
			var parameter = command.CreateParameter();
			parameter.ParameterName = "@p" + command.Parameters.Count;
			parameter.Value = value ?? DBNull.Value;
			command.Parameters.Add(parameter);
			return parameter.ParameterName;
		}
	}

	public class ObjectQuery<T> : EnumerableQuery<T> { internal ObjectQuery(IEnumerable<T> rows) : base(rows) { } }
}
