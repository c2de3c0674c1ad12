// Stand-in for Entity Framework: maps entities by their Edm attributes and runs parameterised SQL through DbProviderFactories.
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Data.EntityClient;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace System.Data
{
    public enum EntityState { Detached, Unchanged, Added, Deleted, Modified }
}

namespace System.Data.EntityClient
{
    public sealed class EntityConnection
    {
        public EntityConnection(string connectionString)
        {
            var settings = ConfigurationManager.ConnectionStrings[connectionString.Split('=')[1]];
            StoreConnection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            StoreConnection.ConnectionString = settings.ConnectionString;
        }

        public DbConnection StoreConnection { get; }
    }
}

namespace System.Data.Objects.DataClasses
{
    public sealed class EdmEntityTypeAttribute : Attribute
    {
        public string NamespaceName { get; set; }
        public string Name { get; set; }
    }

    public sealed class EdmScalarPropertyAttribute : Attribute
    {
        public bool EntityKeyProperty { get; set; }
        public bool IsNullable { get; set; } = true;
    }

    [DataContract(IsReference = true)]
    public abstract class StructuralObject
    {
        protected static T SetValidValue<T>(T value) => value;

        protected static string SetValidValue(string value, bool isNullable) =>
            value != null || isNullable ? value : throw new ConstraintException("This property cannot be set to a null value.");
    }

    [DataContract(IsReference = true)]
    public abstract class EntityObject : StructuralObject
    {
        internal HashSet<string> modified;
        private object changing;

        public EntityState EntityState { get; internal set; }

        protected void ReportPropertyChanging(string property) => changing = GetType().GetProperty(property).GetValue(this);

        // A tracked entity becomes Modified in the properties whose values change.
        protected void ReportPropertyChanged(string property)
        {
            if ((EntityState == EntityState.Unchanged || EntityState == EntityState.Modified) && !Equals(changing, GetType().GetProperty(property).GetValue(this)))
            {
                EntityState = EntityState.Modified;
                modified.Add(property);
            }
        }
    }
}

namespace System.Data.Objects
{
    public class ObjectContext : IDisposable
    {
        private readonly DbConnection connection;
        private readonly List<EntityObject> tracked = new List<EntityObject>();

        public ObjectContext(string connectionString, string defaultContainerName) : this(new EntityConnection(connectionString), defaultContainerName)
        {
        }

        public ObjectContext(EntityConnection connection, string defaultContainerName)
        {
            this.connection = connection.StoreConnection;
        }

        public ObjectQuery<T> CreateQuery<T>(string queryString) => new ObjectQuery<T>(Read<T>());

        public void AddObject(string entitySetName, object entity) => Track((EntityObject)entity, EntityState.Added);

        public void Attach(EntityObject entity) => Track(entity, EntityState.Unchanged);

        public void DeleteObject(object entity) => ((EntityObject)entity).EntityState = EntityState.Deleted;

        private void Track(EntityObject entity, EntityState state)
        {
            entity.EntityState = state;
            entity.modified = new HashSet<string>();
            tracked.Add(entity);
        }

        // Writes the pending changes in one transaction: one that touches no row undoes them all.
        public int SaveChanges()
        {
            var pending = tracked.Where(e => e.EntityState > EntityState.Unchanged).ToList();
            using (var transaction = Command(null).Connection.BeginTransaction())
            {
                foreach (var entity in pending)
                {
                    var command = Command(Table(entity.GetType()));
                    var columns = Columns(entity.GetType());
                    var key = columns.First(c => c.GetCustomAttribute<EdmScalarPropertyAttribute>().EntityKeyProperty);
                    string where = " WHERE " + key.Name + " = " + Parameter(command, key.GetValue(entity));
                    command.CommandText = entity.EntityState == EntityState.Added
                        ? $"INSERT INTO {command.CommandText} ({string.Join(", ", columns.Select(c => c.Name))}) VALUES ({string.Join(", ", columns.Select(c => Parameter(command, c.GetValue(entity))))})"
                        : entity.EntityState == EntityState.Deleted ? "DELETE FROM " + command.CommandText + where
                        : $"UPDATE {command.CommandText} SET {string.Join(", ", entity.modified.Select(m => m + " = " + Parameter(command, entity.GetType().GetProperty(m).GetValue(entity))))}{where}";
                    command.Transaction = transaction;
                    if (command.ExecuteNonQuery() != 1)
                        throw new DataException("Store update, insert, or delete statement affected an unexpected number of rows (0).");
                }
                transaction.Commit();
            }
            foreach (var entity in pending)
                entity.EntityState = entity.EntityState == EntityState.Deleted ? EntityState.Detached : EntityState.Unchanged;
            tracked.RemoveAll(e => e.EntityState == EntityState.Detached);
            tracked.ForEach(e => e.modified.Clear());
            return pending.Count;
        }

        private IEnumerable<T> Read<T>()
        {
            var columns = Columns(typeof(T));
            using (var reader = Command($"SELECT {string.Join(", ", columns.Select(c => c.Name))} FROM {Table(typeof(T))}").ExecuteReader())
                while (reader.Read())
                {
                    var entity = Activator.CreateInstance<T>();
                    for (int i = 0; i < columns.Length; i++)
                        columns[i].SetValue(entity, reader.IsDBNull(i) ? null : Convert.ChangeType(reader.GetValue(i), columns[i].PropertyType));
                    yield return entity;
                }
        }

        private DbCommand Command(string sql)
        {
            if (connection.State == ConnectionState.Closed)
                connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        private static string Table(Type type) => type.GetCustomAttribute<EdmEntityTypeAttribute>().Name;

        internal static PropertyInfo[] Columns(Type type) => type.GetProperties().Where(p => p.IsDefined(typeof(EdmScalarPropertyAttribute))).ToArray();

        private static string Parameter(DbCommand command, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = "@p" + command.Parameters.Count;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
            return parameter.ParameterName;
        }

        public void Dispose() => connection.Dispose();
    }

    // Runs its SELECT each time it is enumerated, not before.
    public class ObjectQuery<T> : EnumerableQuery<T>
    {
        internal ObjectQuery(IEnumerable<T> rows) : base(rows)
        {
        }
    }
}
