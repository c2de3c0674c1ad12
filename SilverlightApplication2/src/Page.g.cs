namespace SilverlightApplication2 {
    public partial class Page : System.Windows.Controls.UserControl {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.DomainDataSource DomainDataSource1;
        internal Telerik.Windows.Controls.RadGridView RadGridView1;
        internal System.Windows.Controls.DataPager DataPager1;
        private bool _contentLoaded;

        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/SilverlightApplication2;component/Page.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.DomainDataSource1 = ((System.Windows.Controls.DomainDataSource)(this.FindName("DomainDataSource1")));
            this.RadGridView1 = ((Telerik.Windows.Controls.RadGridView)(this.FindName("RadGridView1")));
            this.DataPager1 = ((System.Windows.Controls.DataPager)(this.FindName("DataPager1")));
        }
    }
}
