/*
 * Declares a metadata companion for Table1 with a private constructor, mirroring its EntityState,
 * ID and Name members.
 */
using System.Data;

namespace SilverlightApplication2.Web
{
    public partial class Table1
    {
        internal sealed class Table1Metadata
        {
            private Table1Metadata()
            {
            }

            public EntityState EntityState;

            public int ID;

            public string Name;
        }
    }
}
