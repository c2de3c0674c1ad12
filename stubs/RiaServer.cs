// Stand-in for RIA Services' server: domain services, change sets and the DataService.axd handler.
using System.Collections;
using System.Collections.Generic;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Web.Compilation;
using System.Web.DomainServices;
using System.Xml.Linq;

namespace System.Web.DomainServices
{
    public enum DomainOperation { Insert, Update, Delete }

    public sealed class ChangeSetEntry
    {
        public ChangeSetEntry(object entity, object originalEntity, DomainOperation operation)
        {
            Entity = entity;
            OriginalEntity = originalEntity;
            Operation = operation;
        }

        public object Entity { get; }
        public object OriginalEntity { get; }
        public DomainOperation Operation { get; }
    }

    public sealed class ChangeSet
    {
        public ChangeSet(IEnumerable<ChangeSetEntry> entries)
        {
            ChangeSetEntries = entries.ToList();
        }

        public IEnumerable<ChangeSetEntry> ChangeSetEntries { get; }

        public TEntity GetOriginal<TEntity>(TEntity clientEntity) where TEntity : class =>
            (TEntity)ChangeSetEntries.First(e => e.Entity == clientEntity).OriginalEntity;
    }

    public abstract class DomainService : IDisposable
    {
        public ChangeSet ChangeSet { get; private set; }

        // Calls Insert, Update or Delete + the entity's type name for each entry, then saves them together.
        public bool Submit(ChangeSet changeSet)
        {
            ChangeSet = changeSet;
            foreach (var entry in changeSet.ChangeSetEntries)
                GetType().GetMethod(entry.Operation + entry.Entity.GetType().Name).Invoke(this, new[] { entry.Entity });
            PersistChangeSet();
            return true;
        }

        protected abstract void PersistChangeSet();

        public virtual void Dispose()
        {
        }
    }
}

namespace System.Web.DomainServices.LinqToEntities
{
    public abstract class LinqToEntitiesDomainService<TContext> : DomainService where TContext : ObjectContext, new()
    {
        private TContext context;

        protected TContext Context => context ?? (context = new TContext());

        protected override void PersistChangeSet() => Context.SaveChanges();

        public override void Dispose() => context?.Dispose();
    }

    public static class ObjectContextExtensions
    {
        // Attaches the original and gives it the current values: those that differ are written.
        public static void AttachAsModified<T>(this ObjectContext context, T current, T original) where T : EntityObject
        {
            context.Attach(original);
            foreach (var column in ObjectContext.Columns(typeof(T)))
                column.SetValue(original, column.GetValue(current));
        }
    }
}

namespace System.Web.Ria
{
    public sealed class EnableClientAccessAttribute : Attribute
    {
    }

    // GET <service>/<query> answers the rows as XML; POST <service>/SubmitChanges takes
    // <ChangeSet><Insert>entity</Insert><Update>current original</Update><Delete>entity</Delete></ChangeSet>.
    public sealed class DataServiceFactory : IHttpHandler
    {
        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            string[] path = context.Request.PathInfo.Trim('/').Split('/');
            var type = path.Length == 2 ? BuildManager.GetType(path[0].Replace('-', '.'), false) : null;
            var query = type?.GetMethod(path[1]);
            if (type == null || !type.IsDefined(typeof(EnableClientAccessAttribute), false) || (query == null) != (path[1] == "SubmitChanges"))
            {
                context.Response.StatusCode = 404;
                return;
            }
            using (var service = (DomainService)Activator.CreateInstance(type))
                try
                {
                    if (query == null)
                    {
                        service.Submit(new ChangeSet(from operation in XElement.Load(context.Request.InputStream).Elements()
                            let entities = operation.Elements().Select(e => new DataContractSerializer(
                                type.GetMethod(operation.Name.LocalName + e.Name.LocalName).GetParameters()[0].ParameterType).ReadObject(e.CreateReader())).ToList()
                            select new ChangeSetEntry(entities[0], entities.ElementAtOrDefault(1), (DomainOperation)Enum.Parse(typeof(DomainOperation), operation.Name.LocalName))));
                        return;
                    }
                    var rows = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(query.ReturnType.GetGenericArguments()));
                    foreach (var row in (IEnumerable)query.Invoke(service, null))
                        rows.Add(row);
                    context.Response.ContentType = "text/xml";
                    new DataContractSerializer(rows.GetType()).WriteObject(context.Response.OutputStream, rows);
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 500;
                    context.Response.Write(e.GetBaseException().Message);
                }
        }
    }
}
