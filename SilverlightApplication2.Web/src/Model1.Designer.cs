using System;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;


namespace SilverlightApplication2.Web
{
    #region Entities

    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="Database1Model", Name="Table1")]
    [MetadataTypeAttribute(typeof(Table1.Table1Metadata))]
    public partial class Table1 : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Table1 object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        public static Table1 CreateTable1(Int32 id)
        {
            Table1 table1 = new Table1();
            table1.ID = id;
            return table1;
        }

        #endregion
        #region Primitive Properties
    
        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public Int32 ID
        {
            get
            {
                return _ID;
            }
            set
            {
                this.ReportPropertyChanging("ID");
                this._ID = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ID");
            }
        }
        private Int32 _ID;
    
        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                this._Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }
        private global::System.String _Name;

        #endregion
    
    }

    public partial class Database1Entities : ObjectContext
    {
        #region Constructors
    
        /// <summary>
        /// Initializes a new Database1Entities object using the connection string found in the 'Database1Entities' section of the application configuration file.
        /// </summary>
        public Database1Entities() : base("name=Database1Entities", "Database1Entities")
        {
    		this.OnContextCreated();
        }
    
        /// <summary>
        /// Initialize a new Database1Entities object.
        /// </summary>
        public Database1Entities(string connectionString) : base(connectionString, "Database1Entities")
        {
    		this.OnContextCreated();
        }
    
        /// <summary>
        /// Initialize a new Database1Entities object.
        /// </summary>
        public Database1Entities(global::System.Data.EntityClient.EntityConnection connection) : base(connection, "Database1Entities")
        {
    		this.OnContextCreated();
        }

        partial void OnContextCreated();

        #endregion

        #region ObjectSet Properties
    
        public ObjectQuery<Table1> Table1
        {
            get
            {
                if ((_Table1 == null))
                {
                    _Table1 = CreateQuery<Table1>("[Table1]");
                }
                return _Table1;
            }
        }
        private ObjectQuery<Table1> _Table1;

        #endregion
        #region AddTo Methods
    
        /// <summary>
        /// Adds a new object to the Table1 EntitySet.
        /// </summary>
        /// <param name="table1">The Table1 to add to the Table1.</param>
        public void AddToTable1(Table1 table1)
        {
            base.AddObject("Table1", table1);
        }

        #endregion
    }

    #endregion
}
