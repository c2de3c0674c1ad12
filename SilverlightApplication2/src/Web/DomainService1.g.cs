using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Windows.Ria.Data;


namespace SilverlightApplication2.Web
{
    /// <summary>
    /// The 'DomainService1' domain service proxy.
    /// </summary>
    public sealed partial class DomainService1 : DomainContext
    {
        #region Extensibility Method Definitions

        /// <summary>
        /// This method is invoked from the constructor once initialization is complete and
        /// can be used for further object setup.
        /// </summary>
        partial void OnCreated();

        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="DomainService1" /> class.
        /// </summary>
        public DomainService1() : 
                this(new HttpDomainClient(new System.Uri("DataService.axd" + "/SilverlightApplication2-Web-DomainService1/", System.UriKind.Relative)))
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DomainService1" /> class.
        /// </summary>
        public DomainService1(System.Uri serviceUri) : 
                this(new HttpDomainClient(serviceUri))
        {
        }
            
        /// <summary>
        /// Initializes a new instance of the <see cref="DomainService1" /> class.
        /// </summary>
        public DomainService1(DomainClient domainClient) : 
                base(domainClient)
        {
            this.OnCreated();
        }

        /// <summary>
        /// Gets the <see cref="EntityList{Table1}" /> instance that can be used to manage the
        /// <see cref="Table1" /> entities exposed by this <see cref="DomainContext" />.
        /// </summary>
        public EntityList<Table1> Table1s
        {
            get
            {
                return this.Entities.GetEntityList<Table1>();
            }
        }
        
        /// <summary>
        /// Creates a new <see cref="EntityQuery{Table1}" /> that can be used to query the 'Table1'
        /// entities exposed by this <see cref="DomainContext" /> using the
        /// 'GetTable1' query.
        /// </summary>
        public EntityQuery<Table1> GetTable1Query()
        {
            return this.CreateQuery<Table1>("GetTable1", null, false, true);
        }

        /// <summary>
        /// Creates and configures a new <see cref="EntityContainer" /> sparsely populated with the
        /// entity lists exposed by this <see cref="DomainContext" />.
        /// </summary>
        /// <returns>A new <see cref="EntityContainer"/> instance.</returns>
        protected override EntityContainer CreateEntityContainer()
        {
            return new DomainService1EntityContainer();
        }
        
        /// <summary>
        /// Defines the <see cref="EntityContainer"/> subclass used by this <see cref="DomainContext"/>
        /// to expose the various <see cref="IEntityCollection"/> instances.
        /// </summary>
        internal sealed class DomainService1EntityContainer : EntityContainer
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="DomainService1EntityContainer"/> class.
            /// </summary>
            public DomainService1EntityContainer()
            {
                this.CreateEntityList<Table1>(EntityListOperations.Add | EntityListOperations.Edit | EntityListOperations.Remove);
            }
        }
    }
    
    /// <summary>
    /// The 'Table1' entity class.
    /// </summary>
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/SilverlightApplication2.Web")]
    public sealed partial class Table1 : Entity
    {
        #region Extensibility Method Definitions

        /// <summary>
        /// This method is invoked from the constructor once initialization is complete and
        /// can be used for further object setup.
        /// </summary>
        partial void OnCreated();

        #endregion

        
        /// <summary>
        /// Initializes a new instance of the <see cref="Table1" /> class.
        /// </summary>
        public Table1()
        {
            this.OnCreated();
        }

        #region Entity Properties
        
        private int _id;
        /// <summary>
        /// Gets or sets the 'ID' value.
        /// </summary>
        [DataMember()]
        [Key()]
        public int ID
        {
            get
            {
                return this._id;
            }
            set
            {
                if ((this._id != value))
                {
                    this.ValidateProperty("ID", value);
                    this.RaiseDataMemberChanging("ID");
                    this._id = value;
                    this.RaiseDataMemberChanged("ID");
                }
            }
        }
        
        private string _name;
        /// <summary>
        /// Gets or sets the 'Name' value.
        /// </summary>
        [DataMember()]
        [StringLength(10)]
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if ((this._name != value))
                {
                    this.ValidateProperty("Name", value);
                    this.RaiseDataMemberChanging("Name");
                    this._name = value;
                    this.RaiseDataMemberChanged("Name");
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Computes a value from the key properties of the 'Table1' entity.
        /// </summary>
        /// <returns>An object instance that uniquely identifies this 'Table1'.</returns>
        public override object GetIdentity()
        {
            return this._id;
        }

    }
}
