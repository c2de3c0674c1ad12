/*
 * Sets up the page's RadGridView: once the grid has loaded, its first two columns are typed as int
 * and string, and a button click begins inserting a new row.
 */
using System.Windows;
using System.Windows.Controls;


namespace SilverlightApplication2
{
    public partial class Page : UserControl
    {
        public Page()
        {
            InitializeComponent();

            this.RadGridView1.Loaded += RadGridView1_Loaded;
        }

        /// <summary>
        /// Columns 0 and 1 must exist and be GridViewDataColumn, or the index or cast throws.
        /// </summary>
        private void RadGridView1_Loaded(object sender, RoutedEventArgs e)
        {
            ((Telerik.Windows.Controls.GridViewDataColumn)RadGridView1.Columns[0]).DataType = typeof(int);
            ((Telerik.Windows.Controls.GridViewDataColumn)RadGridView1.Columns[1]).DataType = typeof(string);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            RadGridView1.BeginInsert();
        }
    }
}
