using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanvoRo.DataGridLib
{
    public static class DataGridExtensions
    {
        /// <summary>
        /// Walks up the visual tree to the nearest element of type T, e.g. the row of a clicked
        /// button; null when there is none.
        /// </summary>
        public static T GetParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject current = child;
            while (current != null && !(current is T))
            {
                current = VisualTreeHelper.GetParent(current);
            }

            return current as T;
        }

        /// <summary>
        /// Returns the element named elementName inside the template of the cell at that row and
        /// column, e.g. the TextBox the user edited; null when the cell has no such element.
        /// </summary>
        public static object GetCellValue(this DataGrid dataGrid, int rowIndex, int columnIndex, string elementName)
        {
            var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (row == null)
            {
                // Rows scrolled out of view are virtualized; bring this one in first.
                dataGrid.ScrollIntoView(dataGrid.Items[rowIndex]);
                dataGrid.UpdateLayout();
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }

            var content = dataGrid.Columns[columnIndex].GetCellContent(row) as ContentPresenter;
            return content?.ContentTemplate?.FindName(elementName, content);
        }
    }
}
