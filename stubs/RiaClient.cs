// Stand-in for RIA Services' client: domain contexts that load entity queries from the site over HTTP, and DomainDataSource.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Windows.Ria.Data;

namespace System.Windows.Ria
{
	public abstract class RiaContextBase { public static RiaContextBase Current { get; } }
}

namespace System.Windows.Ria.Data
{
	public enum EntityListOperations { Add = 1, Edit = 2, Remove = 4 }
	public sealed class EntityList<T> : Collection<T> where T : Entity { }
	public sealed class EntityQuery<T> where T : Entity { internal string queryName; }

	[DataContract]
	public abstract class Entity : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		public abstract object GetIdentity();
		protected void ValidateProperty(string propertyName, object value) => Validator.ValidateProperty(value, new ValidationContext(this, null, null) { MemberName = propertyName });
		protected void RaiseDataMemberChanging(string propertyName) { }
		protected void RaiseDataMemberChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	public abstract class EntityContainer
	{
		internal readonly Dictionary<Type, IList> lists = new Dictionary<Type, IList>();
		protected void CreateEntityList<T>(EntityListOperations operations) where T : Entity => lists[typeof(T)] = new EntityList<T>();
		public EntityList<T> GetEntityList<T>() where T : Entity => (EntityList<T>)lists[typeof(T)];
	}

	public abstract class DomainClient
	{
		internal abstract IEnumerable Query(string queryName, Type entityType);
	}

	public class HttpDomainClient : DomainClient
	{
		private readonly Uri serviceUri;
		public HttpDomainClient(Uri serviceUri) => this.serviceUri = serviceUri;

		// The service's address is resolved against the xap's.
		internal override IEnumerable Query(string queryName, Type entityType) => (IEnumerable)new DataContractSerializer(typeof(List<>).MakeGenericType(entityType))
			.ReadObject(new MemoryStream(new WebClient().DownloadData(new Uri(new Uri(Application.Current.Host.Source, serviceUri), queryName))));
	}

	public abstract class DomainContext
	{
		private readonly DomainClient domainClient;
		private EntityContainer entities;
		protected DomainContext(DomainClient domainClient) => this.domainClient = domainClient;
		public EntityContainer Entities => entities ?? (entities = CreateEntityContainer());
		protected abstract EntityContainer CreateEntityContainer();

		/// <summary>
		/// The parameters and flags are ignored; only the query name is kept.
		/// </summary>
		protected EntityQuery<T> CreateQuery<T>(string queryName, object parameters, bool hasSideEffects, bool isComposable) where T : Entity =>
			new EntityQuery<T> { queryName = queryName };

		public void Load<T>(EntityQuery<T> query) where T : Entity
		{
			// Runs the query at once and appends every result, even one with an identity already
			// loaded. The real Load is asynchronous and merges by identity.
			foreach (T entity in domainClient.Query(query.queryName, typeof(T)))
				Entities.GetEntityList<T>().Add(entity);
		}
	}
}

namespace System.Windows.Controls
{
	public class DomainDataSource : FrameworkElement
	{
		private PagedCollectionView data;
		public DomainDataSource() => Loaded = (sender, e) => { if (AutoLoad) Load(); };
		public string QueryName { get; set; }
		public bool AutoLoad { get; set; }
		public DomainContext DomainContext { get; set; }
		private dynamic Query => DomainContext.GetType().GetMethod(QueryName + "Query").Invoke(DomainContext, null);
		public PagedCollectionView Data => data ?? (data = new PagedCollectionView(DomainContext.Entities.lists[Query.GetType().GetGenericArguments()[0]]));

		// Loads when the dispatcher comes to it, as an asynchronous load's answer would.
		public void Load() => Deployment.Current.Dispatcher.BeginInvoke(() => DomainContext.Load(Query));
	}
}
