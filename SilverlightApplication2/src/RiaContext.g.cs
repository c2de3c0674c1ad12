using System.Windows.Ria;


namespace SilverlightApplication2
{
    /// <summary>
    /// Provides access to context that is shared across all RIA services.
    /// </summary>
    public sealed class RiaContext : RiaContextBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RiaContext"/> class.
        /// </summary>
        public RiaContext()
        {
        }

        /// <summary>
        /// Gets the current context instance.
        /// </summary>
        public static new RiaContext Current
        {
            get { return ((RiaContext)RiaContextBase.Current); }
        }
    }
}
