/*
 * Code-behind for a Revit family manager window: a tree lists the project's families, a grid holds
 * a working list the user builds from it, and buttons duplicate, delete, rename, purge, inspect,
 * isolate or place families. Most actions read the current grid or tree selection, change the
 * document through the view model's Doc, edit the view model's AllFamiliesTransfer list, and then
 * rebind the grid to it. The two selection handlers copy the picked items into the view model, so
 * AddFamilies and RemoveFamilies act on what was last clicked. Each document change runs inside
 * its own Revit Transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using LanvoRo.DataGridLib;
using LanvoRo.LanvoRoConnect;
using LanvoRo.LanvoRoMessageBox;
using LanvoRo.Others;
using LanvoRo.WPF;
using DataGridRow = System.Windows.Controls.DataGridRow;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

namespace LanvoRo.FamilyManager
{
    public partial class TransferFamiliesWd
    {
        #region Constructor

        /// <summary>
        /// Supplies the document, UI document and family lists. It is also the DataContext, so XAML
        /// bindings and these handlers share the same state.
        /// </summary>
        private readonly TransferFamiliesVm _viewModel;

        public TransferFamiliesWd(TransferFamiliesVm viewModel)
        {
            // Must run first, because every named element used below is created by it.
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            Icon = AppConfig.Instance.IconWindow;
            MainWindow.Title = "FAMILY CLEANER - VER: " + AppConfig.AssemVersion;
            // Installs the row style whose double-click removes the picked rows from the working
            // list, so double-click works as soon as the window opens.
            DataGridDoubleClick(true);
            // Routes the SelectAll command (Ctrl+A) on the grid to a handler that selects every
            // row.
            FamiliesDataGrid.CommandBindings.Add(new CommandBinding(ApplicationCommands.SelectAll, SelectAll_Executed));
            // BitmapImage needs an absolute Uri, so each image is built from the configured image
            // folder plus a file name and loaded when the window is built.
            CloseEye1.Source = new BitmapImage(new Uri(Path.Combine(AppConfig.Instance.ImageFolder, "icons8-closed-eye-50.png")));
            Sharingan5001.Source = new BitmapImage(new Uri(Path.Combine(AppConfig.Instance.ImageFolder, "icons8-sharingan-500.png")));
            Sharingan501.Source = new BitmapImage(new Uri(Path.Combine(AppConfig.Instance.ImageFolder, "icons8-sharingan-50.png")));

            Sasuke1.Source = new BitmapImage(new Uri(Path.Combine(AppConfig.Instance.ImageFolder, "sasuke.png")));
        }

        /// <summary>
        /// Set only by btnPlaceFamily_Click and read by PlaceFamilyCommand. Being public, a caller
        /// can also read it after the dialog closes.
        /// </summary>
        public FamilySymbol SelectedSymbol { get; private set; }


        private void SelectAll_Executed(object sender, RoutedEventArgs e)
        {
            FamiliesDataGrid.SelectAll();
        }

        #endregion

        #region Transfer Types

        /// <summary>
        /// With an empty working list, the user can fill it with every family or cancel. The rename
        /// dialog then gets the view model, and the grid is rebound only when that dialog returns
        /// true.
        /// </summary>
        private void RenameFamily_OnClick_OnClick_Executed(object sender, RoutedEventArgs e)
        {
            if (!_viewModel.AllFamiliesTransfer.Any())
            {
                var resultQ = MyMsgBox.Show("No family is selected! Do you want to select all families?", "WARNING",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (resultQ == MessageBoxResult.Yes) btnAddAllViews_Click(sender, e);
                else return;
            }

            var wd = new RenameFamilyInProjectWd(_viewModel);
            var result = wd.ShowDialog();

            if (result == true) FamiliesDataGrid.ItemsSource = _viewModel.AllFamiliesTransfer;
        }

        private void DuplicateBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Shown while families are saved and loaded. It is closed in finally, so it goes away
            // even when a step throws.
            var waitingWd = new WaitingWindow();
            Document documentFamily = null;
            try
            {
                // Drops the main window's Topmost so that the waiting window and any Revit dialogs
                // can appear above it. It is restored only on success.
                MainWindow.Topmost = false;
                waitingWd.Show();

                // Fewer than two selected rows means the row that owns the clicked button is used,
                // or the selected row when no row owns it.
                var listSelectedExtensions = CreateSelectedExtensions(sender);
                foreach (var ex in listSelectedExtensions)
                {
                    // Collected again for each family, so a duplicate loaded in an earlier pass
                    // counts as a taken name in the next one.
                    var families = new FilteredElementCollector(_viewModel.Doc).OfClass(typeof(Family))
                        .WhereElementIsNotElementType().Cast<Family>().ToList();
                    // Opens the family as its own document. PathName is empty when the family was
                    // never saved to a file, and the non-empty test on it picks between the
                    // family's folder and the temp folder.
                    documentFamily = _viewModel.Doc.EditFamily(ex.Family);
                    var name = ex.Name;
                    var familyPath = documentFamily.PathName;
                    var index = 0;
                    // The name search begins at suffix 0. For example, with Door_Dup0 already in
                    // the project, the loop settles on Door_Dup1.
                    var newName = $"{name}_Dup{index}";
                    // A name whose file already sits beside the family is taken too.
                    while (families.Any(fa => fa.Name == newName)
                           || familyPath.Any() && File.Exists(Path.Combine(Path.GetDirectoryName(familyPath), newName + ".rfa")))
                    {
                        newName = $"{name}_Dup{index}";
                        index++;
                    }

                    // The extension is added only after the search, because the project check
                    // compares bare family names.
                    newName += ".rfa";

                    // Stays null when the family has no file path, so the later delete of folder
                    // plus name then targets a path that is just a backslash and the name.
                    string folder = null;
                    var tempPath = $@"{AppConfig.Instance.Paths.TempFamily.FullName}\{newName}";
                    if (familyPath.Any())
                    {
                        folder = Path.GetDirectoryName(familyPath);
                        var savePath = $@"{folder}\{newName}";
                        // SaveAs does not overwrite here. The name is free in that folder, so this
                        // removes no file of the user's.
                        if (File.Exists(savePath)) File.Delete(savePath);
                        documentFamily.SaveAs(savePath);
                    }
                    else
                    {
                        if (File.Exists(tempPath)) File.Delete(tempPath);
                        documentFamily.SaveAs(tempPath);
                    }

                    // Loading the saved copy brings it into the project under the new file name.
                    // The family document is then closed unsaved and the variable cleared, so the
                    // catch block will not close it a second time.
                    var family = documentFamily.LoadFamily(_viewModel.Doc);
                    documentFamily.Close(false);
                    documentFamily = null;
                    // Both possible saved copies are removed after loading, so the duplicate
                    // exists only inside the project.
                    if (File.Exists($@"{folder}\{newName}")) File.Delete($@"{folder}\{newName}");
                    if (File.Exists(tempPath)) File.Delete(tempPath);
                    // The new family is wrapped for the project's active view and appended to the
                    // working list, so it shows in the grid after the rebind.
                    _viewModel.AllFamiliesTransfer.Add(new FamilyExtension(_viewModel.Doc, _viewModel.Doc.ActiveView, family));
                }

                FamiliesDataGrid.ItemsSource = _viewModel.AllFamiliesTransfer;
                MainWindow.Topmost = true;
            }
            catch (Exception exception)
            {
                // A family left open by a failed save or load is closed unsaved.
                documentFamily?.Close(false);
                new ShowError(exception);
            }
            finally
            {
                waitingWd.Close();
            }
        }

        /// <summary>
        /// Per-row delete button: the row that owns the button is deleted unless two or more rows
        /// are selected.
        /// </summary>
        private void DeleteFamilyBtn_OnClick(object sender, RoutedEventArgs e)
        {
            DeleteFamilies(sender);
        }

        /// <summary>
        /// With an empty working list, the user may fill it using filter code 2, the same code
        /// UnUsed_Filter passes. Every row is then selected, so the delete covers the whole list
        /// when it holds two or more families.
        /// </summary>
        private void DeleteFamily_OnClick(object sender, RoutedEventArgs e)
        {
            if (!_viewModel.AllFamiliesTransfer.Any())
            {
                var resultQ = MyMsgBox.Show("No family is selected! Do you want to remove all unused families?", "WARNING",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (resultQ == MessageBoxResult.Yes) _viewModel.FilterFamiliesTransfer(2);
                else return;
            }

            FamiliesDataGrid.SelectAllCells();
            DeleteFamilies(sender);
        }

        /// <summary>
        /// Asks for confirmation only when more than one family is chosen, then deletes each in its
        /// own transaction. Families deleted before a failure stay deleted.
        /// </summary>
        private void DeleteFamilies(object sender)
        {
            try
            {
                MainWindow.Topmost = false;
                var listSelectedExtensions = CreateSelectedExtensions(sender);
                if (listSelectedExtensions.Count > 1)
                {
                    var result = MyMsgBox.Show($"Delete {listSelectedExtensions.Count} Families?", string.Empty, MessageBoxButton.YesNo,
                        MessageBoxImage.Question);
                    if (result == MessageBoxResult.No) return;
                }

                foreach (var ex in listSelectedExtensions)
                {
                    using (var t = new Transaction(_viewModel.Doc))
                    {
                        t.Start("Delete Family");
                        _viewModel.Doc.Delete(ex.Family.Id);
                        t.Commit();
                    }

                    // Removed from the working list only after its commit, so a family whose
                    // delete throws stays listed.
                    _viewModel.AllFamiliesTransfer.Remove(ex);
                }

                MainWindow.Topmost = true;
                FamiliesDataGrid.ItemsSource = _viewModel.AllFamiliesTransfer;
            }
            catch (Exception exception)
            {
                // Any failure closes this window before the error is shown.
                Close();
                new ShowError(exception);
            }

            MainWindow.Topmost = true;
        }

        private void RenameTypeBtn_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The rename dialog gets the chosen families and SelectedDocRvt, not Doc.
                var selectedFamilies = CreateSelectedExtensions(sender);
                var wd = new FamilyTypeWd(_viewModel.SelectedDocRvt, selectedFamilies);
                wd.Owner = MainWindow;
                wd.ShowDialog();

                // After the dialog closes, the result is read from the static FamilyTransfer. Null
                // means there is nothing to replace, and the grid is left as it was.
                var family = TransferFamiliesVm.FamilyTransfer;
                if (family == null) return;

                var newExtension = new FamilyExtension(_viewModel.Doc, _viewModel.Doc.ActiveView, family);
                // The matching row is found by family name against the new wrapper's Name and is
                // replaced in place, which keeps the row's position.
                var foundIndex = _viewModel.AllFamiliesTransfer.ToList()
                    .FindIndex(ex => ex.Family.Name == newExtension.Name);
                _viewModel.AllFamiliesTransfer[foundIndex] = newExtension;
                FamiliesDataGrid.ItemsSource = _viewModel.AllFamiliesTransfer;
            }

            catch (Exception exception)
            {
                // Errors here leave the window open and show the full exception text.
                MyMsgBox.Show(exception.ToString(), "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
            }
        }

        private void SelectFamily_OnClick(object sender, RoutedEventArgs e)
        {
            FamiliesDataGrid.SelectAllCells();
        }

        /// <summary>
        /// Builds the list that duplicate, delete and rename act on. With two or more rows selected
        /// it is exactly those rows in SelectedItems order. Otherwise it holds at most one item and
        /// may be empty.
        /// </summary>
        private List<FamilyExtension> CreateSelectedExtensions(object sender)
        {
            var selectedItemsList = FamiliesDataGrid.SelectedItems;
            var listSelectedExtensions = new List<FamilyExtension>();

            if (selectedItemsList.Count < 2)
            {
                // GetParent here is called as an extension method on the button. It is not the
                // private helper below, which takes the object as a parameter.
                var row = (sender as System.Windows.Controls.Button)?.GetParent<DataGridRow>();
                // A toolbar button sits in no row, so the one selected row is used, if any.
                var selected = (FamilyExtension)(row?.Item ?? FamiliesDataGrid.SelectedItem);
                if (selected != null) listSelectedExtensions.Add(selected);
            }
            else
            {
                foreach (var item in selectedItemsList)
                {
                    var selected = (FamilyExtension)item;
                    listSelectedExtensions.Add(selected);
                }
            }

            return listSelectedExtensions;
        }

        private void SearchBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Trimmed and lower-cased so that FilterTree's case-insensitive Contains test matches.
            // An empty box makes every node visible again.
            var keyword = SearchBox.Text.Trim().ToLower();
            FilterTree(_viewModel.AllFamiliesExtension, keyword);
        }

        /// <summary>
        /// Walks the family tree depth first, and each node's children are filtered before the node
        /// itself. It returns true when any node at this level stays visible. For example, with
        /// keyword "door", a parent "Walls" whose child "Door-Single" matches stays visible and is
        /// expanded.
        /// </summary>
        private bool FilterTree(IEnumerable<FamilyExtension> items, string keyword)
        {
            if (items == null) return false;

            var found = false;
            foreach (var item in items)
            {
                var matchChild = FilterTree(item.Families, keyword);
                var match = item.Name.ToLower().Contains(keyword);
                item.IsVisible = match || matchChild || string.IsNullOrEmpty(keyword);
                if (item.IsVisible)
                {
                    found = true;
                    // Expands only for real searches where a descendant matched, so clearing the
                    // box does not expand the tree.
                    if (!string.IsNullOrEmpty(keyword) & matchChild) item.IsExpanded = true;
                }
            }

            return found;
        }

        /// <summary>
        /// Shows a four-step spinner in LinkStatus as the progress count rises. For example, value
        /// 5 gives 5 % 4 = 1 and shows "-". Only whole-number values hit a case.
        /// </summary>
        private void LinkValue(double value)
        {
            switch (value % 4)
            {
                case 0:
                    LinkStatus.Text = @"/";
                    break;
                case 1:
                    LinkStatus.Text = @"-";
                    break;
                case 2:
                    LinkStatus.Text = @"\";
                    break;
                case 3:
                    LinkStatus.Text = @"|";
                    break;
            }
        }

        /// <summary>
        /// True installs a row style whose double-click runs Row_DoubleClick. False clears the
        /// grid's RowStyle completely, which also drops any other row setter. View mode uses false,
        /// so rows can't be removed while isolating.
        /// </summary>
        private void DataGridDoubleClick(bool mode)
        {
            if (mode == true)
            {
                var dgr = new Style(typeof(DataGridRow));
                dgr.Setters.Add(new EventSetter(Control.MouseDoubleClickEvent,
                    new MouseButtonEventHandler(Row_DoubleClick)));
                FamiliesDataGrid.RowStyle = dgr;
            }
            else FamiliesDataGrid.RowStyle = null;
        }

        #endregion

        #region Event

        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog, and the caller gets true.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset here, so a ShowDialog caller gets false.
            Close();
        }

        #endregion

        private void Row_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking a row removes the picked rows from the working list.
            RemoveFunction();
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time until it reaches a node of TargetType, and
        /// returns null at the root. Because a null start returns at once, a sender that is not a
        /// Button yields null.
        /// </summary>
        private TargetType GetParent<TargetType>(DependencyObject o)
            where TargetType : System.Windows.DependencyObject
        {
            if (o == null || o is TargetType) return (TargetType)o;
            return GetParent<TargetType>(System.Windows.Media.VisualTreeHelper.GetParent(o));
        }

        private void RemoveFunction()
        {
            // RemoveFamilies reads SelectedFamiliesExtension, which the grid selection handler
            // fills. The list is cleared afterwards so the same rows are not removed twice.
            _viewModel.RemoveFamilies();
            _viewModel.SelectedFamiliesExtension.Clear();
        }

        private void FamiliesTreeView_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // AddFamilies reads SelectedFamiliesTransfer, which the tree selection handler fills.
            // It is cleared so a second double-click adds nothing until a new node is picked.
            _viewModel.AddFamilies();
            _viewModel.SelectedFamiliesTransfer.Clear();
        }

        /// <summary>
        /// Hands the node picked in the tree to the view model, which AddFamilies reads.
        /// </summary>
        private void FamiliesTreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Cleared first, so the list only ever holds the current tree node, or nothing when
            // the new value is not a FamilyExtension.
            _viewModel.SelectedFamiliesTransfer.Clear();
            if (e.NewValue is FamilyExtension selected) _viewModel.SelectedFamiliesTransfer.Add(selected);
        }

        /// <summary>
        /// Hands the rows picked in the grid to the view model, which RemoveFamilies reads.
        /// </summary>
        private void FamiliesDataGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilt from the grid's full current selection on each change, not from the added
            // and removed deltas.
            _viewModel.SelectedFamiliesExtension.Clear();
            foreach (var item in FamiliesDataGrid.SelectedItems.OfType<FamilyExtension>())
            {
                _viewModel.SelectedFamiliesExtension.Add(item);
            }
        }

        private void btnAddAllViews_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.AddAllFamilies();
        }

        private void btnRemoveAllViews_Click(object sender, RoutedEventArgs e)
        {
            // Empties the working list and reloads the project's families through
            // GetFamiliesExtension.
            _viewModel.AllFamiliesTransfer.Clear();
            _viewModel.GetFamiliesExtension();
        }

        private void Annotation_Filter(object sender, RoutedEventArgs e)
        {
            // Each filter button passes its own code to FilterFamiliesTransfer.
            _viewModel.FilterFamiliesTransfer(0);
        }

        private void Using_Filter(object sender, RoutedEventArgs e)
        {
            _viewModel.FilterFamiliesTransfer(1);
        }

        private void UnUsed_Filter(object sender, RoutedEventArgs e)
        {
            _viewModel.FilterFamiliesTransfer(2);
        }

        /// <summary>
        /// Removes family types that no placed instance uses, and deletes families that have no
        /// instances, all in one transaction. Annotation and "Profiles" families are left alone. An
        /// empty working list is first filled with all families.
        /// </summary>
        private void Purge_Executed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_viewModel.AllFamiliesTransfer.Any())
                {
                    btnAddAllViews_Click(sender, e);
                }

                var resultM = MyMsgBox.Show(
                    $"Purge {_viewModel.AllFamiliesTransfer.Count} families in the project:\n\n{_viewModel.Doc.Title}\n\n" +
                    "(Purge unused types and empty families, except annotation type)",
                    MainWindow.Title, MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (resultM == MessageBoxResult.Cancel) return;

                MainWindow.Topmost = false;
                using (var t = new Transaction(_viewModel.Doc))
                {
                    t.Start("Purge Families");
                    var failOpt = t.GetFailureHandlingOptions();
                    // DeleteWarningSuper is set as the failures preprocessor, so failures raised
                    // by the deletions go to it during commit.
                    failOpt.SetFailuresPreprocessor(new DeleteWarningSuper());
                    t.SetFailureHandlingOptions(failOpt);

                    double value = 0;
                    double purgeCount = 0;
                    double emptyFamCount = 0;
                    // The bar's maximum is the number of listed families. Each family adds one to
                    // value exactly once, whichever branch it takes.
                    ProgressWindow.Maximum = _viewModel.AllFamiliesTransfer.Count;
                    ProgressPanel.Visibility = Visibility.Visible;
                    foreach (var exFam in _viewModel.AllFamiliesTransfer)
                    {
                        try
                        {
                            // Annotation families and "Profiles" families are skipped but still
                            // advance the progress. emptyFamCount counts only the families deleted
                            // below.
                            if (exFam.FamilyCategory.CategoryType == CategoryType.Annotation)
                            {
                                value++;
                                // Percent is progress out of 100. For example, after 3 of 12
                                // families it is 3 / 12 × 100 = 25.
                                _viewModel.Percent = value / ProgressWindow.Maximum * 100d;
                                // Invoke at Background priority lets the dispatcher run
                                // higher-priority queued work, such as rendering, first. This way
                                // the bar repaints while the loop runs on the UI thread.
                                ProgressWindow.Dispatcher.Invoke(() => ProgressWindow.Value = value, DispatcherPriority.Background);
                                LinkValue(value);
                                continue;
                            }

                            var family = exFam.Family;
                            if (family.FamilyCategory.Name == "Profiles")
                            {
                                value++;
                                _viewModel.Percent = value / ProgressWindow.Maximum * 100d;
                                ProgressWindow.Dispatcher.Invoke(() => ProgressWindow.Value = value, DispatcherPriority.Background);
                                LinkValue(value);
                                continue;
                            }

                            // A type is purgeable when its id is among the family's symbols but is
                            // used by none of its instances. For example, symbols A, B and C with
                            // instances only of A leave B and C to delete.
                            var symbolIds = family.GetFamilySymbolIds().ToList();
                            var instances = exFam.FamilyInstances;
                            var types = instances.Select(ins => ins.Symbol.Id).Distinct().ToList();
                            var typePurge = symbolIds.Except(types).ToList(); //type for purge

                            FamilyStatus.Text = $"Family: {exFam.Name}";
                            if (typePurge.Any())
                            {
                                foreach (var elementId in typePurge)
                                {
                                    _viewModel.Doc.Delete(elementId);
                                    purgeCount++;
                                }
                            }

                            // Count is read from the wrapper built before the loop, so it reflects
                            // instances at load time. Such a family is deleted even after its
                            // unused types were removed above.
                            if (exFam.Family != null && exFam.Count == 0)
                            {
                                _viewModel.Doc.Delete(exFam.Family.Id);
                                emptyFamCount++;
                            }
                        }
                        catch (Exception)
                        {
                            // ignored
                        }

                        value++;
                        _viewModel.Percent = value / ProgressWindow.Maximum * 100d;
                        ProgressWindow.Dispatcher.Invoke(() => ProgressWindow.Value = value, DispatcherPriority.Background);
                        LinkValue(value);
                    }

                    t.Commit();
                    LinkStatus.Text = "♥";
                    FamilyStatus.Text = "...Finish...♥";
                    // After the commit, the tree is reloaded from the changed document and the
                    // working list is emptied, because its wrappers may point to deleted elements.
                    _viewModel.GetFamiliesExtension();
                    _viewModel.AllFamiliesTransfer.Clear();
                    MyMsgBox.Show(
                        $"Successfully Purge:\n\n{purgeCount} Unused Types\n-----\n{emptyFamCount} Empty Families ♥" +
                        "\n-----\nProject Families is reloaded",
                        MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information);
                }

                ProgressPanel.Visibility = Visibility.Hidden;
                MainWindow.Topmost = true;
            }
            catch (Exception exception)
            {
                // Any failure outside the per-family catch closes the window before the error is
                // shown. If a transaction has started, its using block disposes of it on the way
                // out.
                Close();
                new ShowError(exception);
            }
        }

        #region ViewMode

        /// <summary>
        /// Set after the first isolate and never cleared here. Only the first entry into view mode
        /// moves the window to the screen corner.
        /// </summary>
        private bool _isolateRunning = false;

        private void IsolateFamily(object sender, RoutedEventArgs e)
        {
            try
            {
                var row = GetParent<DataGridRow>(sender as Button);
                // The clicked button's row gives the family. Its position in the working list is
                // the index the view model isolates by.
                var index = _viewModel.AllFamiliesTransfer.IndexOf((FamilyExtension)row?.Item); //отримали індекс клітинки
                _viewModel.IsolateFamily(index);
                EnterViewMode();
                _isolateRunning = true;
            }
            catch (Exception exception)
            {
                MyMsgBox.Show(exception.ToString(), "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
            }
        }

        /// <summary>
        /// Hides the editing controls and shows the view-mode panel. Row double-click is switched
        /// off first, so rows cannot be removed while a family is isolated.
        /// </summary>
        private void EnterViewMode()
        {
            DataGridDoubleClick(false);
            ViewModePanel.Visibility = Visibility.Visible;
            ControlPanel.Visibility = Visibility.Hidden;
            if (!_isolateRunning)
            {
                MainWindow.Left = 0;
                MainWindow.Top = 0;
            }
        }

        /// <summary>
        /// Delegates to the view model's WireFrame. No window state changes here.
        /// </summary>
        private void RevealMode_OnClick(object sender, RoutedEventArgs e)
        {
            _viewModel.WireFrame();
        }

        private void FamilyInformation(object sender, RoutedEventArgs e)
        {
            try
            {
                // The family comes from the row that owns the clicked button. If there is no row,
                // selected is null and the resulting exception goes to ShowError.
                var row = GetParent<DataGridRow>(sender as Button);
                var selected = (FamilyExtension)row?.Item;

                if (!selected.Family.IsInPlace)
                {
                    // Non in-place families are opened as a document only to read PathName, then
                    // closed without saving. An empty path is shown as "<not available>".
                    var docFam = _viewModel.Doc.EditFamily(selected.Family);
                    
                    var path = docFam.PathName;
                    if (path.Equals(string.Empty)) path = "<not available>";
                    MyMsgBox.Show($"Family Name: {selected.Name}\n" +
                                  $"Category: {selected.CategoryName}\n" +
                                  $"Number of type: {selected.TypeCount}\n" +
                                  $"Path: {path}\n" +
                                  $"Family is in Place: {selected.Family.IsInPlace}\n" +
                                  $"Count: {selected.Count}"
                        , "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
                    docFam.Close(false);
                }
                else
                {
                    // In-place families are reported without opening the family and without a Path
                    // line.
                    MyMsgBox.Show($"Family Name: {selected.Name}\n" +
                                  $"Category: {selected.CategoryName}\n" +
                                  $"Number of type: {selected.TypeCount}\n" +
                                  $"Family is in Place: {selected.Family.IsInPlace}\n" +
                                  $"Count: {selected.Count}"
                        , "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
                }
            }
            catch (Exception exception)
            {
                new ShowError(exception);
            }
        }

        #endregion

        private void btnPlaceFamily_Click(object sender, RoutedEventArgs e)
        {
            // A tree selection takes priority over a grid selection. When neither holds a
            // FamilyExtension, the click does nothing.
            var selectedExtension = FamiliesTreeView.SelectedItem as FamilyExtension;
            if (selectedExtension == null)
            {
                selectedExtension = FamiliesDataGrid.SelectedItem as FamilyExtension;
            }

            if (selectedExtension != null)
            {
                // Отримуємо вибраний тип сімейства
                var selectedSymbol = selectedExtension.FamilySymbol;
                if (selectedSymbol != null)
                {
                    // Встановлюємо вибрану сімейну групу для розміщення
                    SelectedSymbol = selectedSymbol;
                    // The dialog result is set before placement starts, so a ShowDialog caller
                    // gets true whether or not an instance is placed.
                    DialogResult = true;
                    PlaceFamilyCommand();
                }
                else
                {
                    MessageBox.Show("Please select a family symbol!");
                }
            }
        }

        /// <summary>
        /// Reads SelectedSymbol, so btnPlaceFamily_Click must set it first.
        /// </summary>
        private void PlaceFamilyCommand()
        {
            // An inactive symbol can't be placed. It is activated and the document regenerated in
            // a short transaction of its own, before the placement prompt opens its own editing
            // session.
            if (!SelectedSymbol.IsActive)
            {
                using (var t = new Transaction(_viewModel.Doc, "Activate Family Symbol"))
                {
                    t.Start();
                    SelectedSymbol.Activate();
                    _viewModel.Doc.Regenerate();
                    t.Commit();
                }
            }

            try
            {
                // Lets the user place instances of the symbol interactively in the active view.
                _viewModel.UiDoc.PromptForFamilyInstancePlacement(SelectedSymbol);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // ignored
            }
            catch (Exception e)
            {
                new ShowError(e);
            }
        }
    }
}
