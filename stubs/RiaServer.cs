// Stand-in for RIA Services' server: domain services, their change sets and the DataService.axd handler.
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
	// Each entry: Insert, Update or Delete, the entity, and for an update the original.
	public sealed class ChangeSet
	{
		public ChangeSet(IEnumerable<(string Operation, object Entity, object Original)> entries) => ChangeSetEntries = entries.ToList();
		public List<(string Operation, object Entity, object Original)> ChangeSetEntries { get; }
		public T GetOriginal<T>(T clientEntity) => (T)ChangeSetEntries.First(e => e.Entity.Equals(clientEntity)).Original;
	}

	public abstract class DomainService
	{
		public ChangeSet ChangeSet { get; private set; }

		/// <summary>
		/// Each entry's method is called straight away, named by the operation and the entity
		/// type's name. The real Submit also authorizes and validates the change set before
		/// executing it.
		/// </summary>
		public void Submit(ChangeSet changeSet)
		{
			ChangeSet = changeSet;
			foreach (var entry in changeSet.ChangeSetEntries)
				GetType().GetMethod(entry.Operation + entry.Entity.GetType().Name).Invoke(this, new[] { entry.Entity });
			PersistChangeSet();
		}

		protected abstract void PersistChangeSet();
	}
}

namespace System.Web.DomainServices.LinqToEntities
{
	public abstract class LinqToEntitiesDomainService<TContext> : DomainService where TContext : ObjectContext, new()
	{
		private TContext context;

		protected TContext Context => context ?? (context = new TContext());

		protected override void PersistChangeSet() => Context.SaveChanges();
	}

	public static class ObjectContextExtensions
	{
		// Only the current values that differ from the original are written.
		public static void AttachAsModified<T>(this ObjectContext context, T current, T original) where T : EntityObject
		{
			context.Attach(original);
			foreach (var column in ObjectContext.Columns(typeof(T)).Where(c => !Equals(c.GetValue(current), c.GetValue(original))))
				column.SetValue(original, column.GetValue(current));
		}
	}
}

namespace System.Web.Ria
{
	public sealed class EnableClientAccessAttribute : Attribute { }

	// GET <service>/<query>; POST <service>/SubmitChanges: <ChangeSet><Insert>e</Insert><Update>current original</Update><Delete>e</Delete></ChangeSet>.
	public sealed class DataServiceFactory : IHttpHandler
	{
		public bool IsReusable => true;

		public void ProcessRequest(HttpContext context)
		{
			string[] path = context.Request.PathInfo.Split('/');
			var type = BuildManager.GetType(path[1].Replace('-', '.'), false) ?? typeof(object);
			var query = type.GetMethod(path[2]);
			if (!type.IsDefined(typeof(EnableClientAccessAttribute), false) || query == null && path[2] != "SubmitChanges")
				throw new HttpException(404, "Not found");
			var service = (DomainService)Activator.CreateInstance(type);
			if (query == null)
				service.Submit(new ChangeSet(from operation in XElement.Load(context.Request.InputStream).Elements()
					let entities = operation.Elements().Select(e => new DataContractSerializer(
						type.GetMethod(operation.Name.LocalName + e.Name.LocalName).GetParameters()[0].ParameterType).ReadObject(e.CreateReader())).ToList()
					select (operation.Name.LocalName, entities[0], entities.ElementAtOrDefault(1))));
			else
				new DataContractSerializer(typeof(IEnumerable<>).MakeGenericType(query.ReturnType.GetGenericArguments()))
					.WriteObject(context.Response.OutputStream, query.Invoke(service, null));
		}
	}
}
