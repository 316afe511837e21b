// Stand-in for ReflectionStudio.Core (outside library, not served by any registry): the grid AB45.xaml shows the orders in.
using System.Windows.Controls;

namespace Labs.Filtering
{
    public class FilteringDataGrid : DataGrid
    {
    }
}
