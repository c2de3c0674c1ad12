/*
 * Exposes Table1 rows over Database1Entities. The query returns the context's Table1 query.
 * Insert, update and delete only stage changes on the shared context.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.Objects;
using System.Linq;
using System.Web.DomainServices;
using System.Web.DomainServices.LinqToEntities;
using System.Web.Ria;
using SilverlightApplication2.Web;


namespace SilverlightApplication2.Web
{
    [EnableClientAccess()]
    public partial class DomainService1 : LinqToEntitiesDomainService<Database1Entities>
    {

        public IQueryable<Table1> GetTable1()
        {
            return this.Context.Table1;
        }

        public void InsertTable1(Table1 table1)
        {
            this.Context.AddToTable1(table1);
        }

        public void UpdateTable1(Table1 currentTable1)
        {
            // Pairs the submitted entity with its original values from the change set, so the
            // context attaches it as modified.
            this.Context.AttachAsModified(currentTable1, this.ChangeSet.GetOriginal(currentTable1));
        }

        public void DeleteTable1(Table1 table1)
        {
            // DeleteObject needs an entity the context tracks, so a detached one is attached
            // first.
            if ((table1.EntityState == EntityState.Detached))
            {
                this.Context.Attach(table1);
            }
            this.Context.DeleteObject(table1);
        }
    }
}
