/*
 * Shows the types of one or more Revit families in a grid and lets the user rename, delete or
 * duplicate them. The constructor wraps each type in a FamilyExtension and binds the grid to
 * FamilySymbolExtensions. Each action then edits the document through _doc, updates or rebuilds
 * that collection, and binds it to the grid again. Renames run in a single transaction and read
 * each new name from the grid's FlName cell. Deletes and duplicates commit one transaction per
 * type. The rows to act on come from CreateSelectedExtensions, which picks either the clicked row
 * or the whole selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Autodesk.Revit.DB;
using LanvoRo.DataGridLib;
using LanvoRo.LanvoRoMessageBox;
using LanvoRo.Others;

namespace LanvoRo.FamilyManager
{
    /// <summary>
    /// Interaction logic for FamilyTypeWd.xaml
    /// </summary>
    public partial class FamilyTypeWd : Window
    {
        /// <summary>
        /// The document that every transaction in this window runs against; it is set once in the
        /// constructor.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// The constructor overwrites this for each family, so it ends up holding the type count of
        /// the last family in the list.
        /// </summary>
        public int TypeCount { get; set; }
        public string PrefixName { get; set; }
        public string SuffixName { get; set; }
        public string RemoveWord { get; set; }
        /// <summary>
        /// When true, btnOk_Click builds each name as PrefixName, then the cell text with
        /// RemoveWord removed, then SuffixName. When false, the cell text is used exactly as typed.
        /// </summary>
        public bool AddTexts { get; set; }
        /// <summary>
        /// These are the rows bound to the grid. btnOk_Click replaces this instance, while delete
        /// and duplicate change it in place and then bind it again.
        /// </summary>
        public ObservableCollection<FamilyExtension> FamilySymbolExtensions { get; set; } = new ObservableCollection<FamilyExtension>();
        public ObservableCollection<FamilyExtension> SelectedFamilySymbols { get; set; } = new ObservableCollection<FamilyExtension>();

        public FamilyTypeWd(Document doc, List<FamilyExtension> familyExtensions)
        {
            _doc = doc;
            InitializeComponent();
            // Lets the window's bindings resolve against the properties of this class, such as the
            // prefix, suffix and AddTexts values.
            DataContext = this;
            foreach (FamilyExtension familyExtension in familyExtensions)
            {
                Family family = familyExtension.Family;
                ISet<ElementId> famSymbolIds = family.GetFamilySymbolIds();
                TypeCount = famSymbolIds.Count;


                // The title is set again on every pass. With one family it names that family; with
                // more it gets the generic text.
                if (familyExtensions.Count == 1)
                {
                    MainWindow2.Title = "FAMILY: " + familyExtension.Name;
                }
                else
                {
                    MainWindow2.Title = "MULTIPLE FAMILY TYPES";
                }

                // get Family Element
                IEnumerable<Element> famSymbols = famSymbolIds.Select(doc.GetElement);
                List<Element> famList = famSymbols.ToList();

                // The foreach casts each element to FamilySymbol, so an element of any other class
                // here would throw InvalidCastException.
                foreach (FamilySymbol fs in famList)
                {
                    FamilyExtension fe = new FamilyExtension(doc, fs);
                    FamilySymbolExtensions.Add(fe);
                }
            }
            FamilyFiles.ItemsSource = FamilySymbolExtensions;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Takes a snapshot of the types first, so each type's grid row can be found while the
            // bound collection is rebuilt below.
            List<FamilySymbol> symbols = FamilySymbolExtensions.Select(ex => ex.FamilySymbol).ToList();
            // The new, empty collection is not bound yet. The grid keeps showing the old rows
            // until the collection is bound after the commit.
            FamilySymbolExtensions = new ObservableCollection<FamilyExtension>();
            using (Transaction renameFam = new Transaction(_doc))
            {
                renameFam.Start("Change Family Name");
                foreach (FamilySymbol fSym in symbols)
                {
                    try
                    {
                        // The type's row in the grid's own order, which sorting changes.
                        int index = FamilyFiles.Items.IndexOf(FamilyFiles.Items.Cast<FamilyExtension>().First(ex => ex.FamilySymbol == fSym));
                        // The FlName element in column 0 holds the name as the user edited it,
                        // which may differ from the type's current name.
                        TextBox oldName = FamilyFiles.GetCellValue(index, 0, "FlName") as TextBox;
                        string familyOldName = oldName.Text;
                        if (AddTexts)
                        {
                            if (!string.IsNullOrEmpty(RemoveWord))
                            {
                                // Replace removes every case-sensitive occurrence. For example,
                                // cell "DoorOld" with RemoveWord "Old", prefix "A_" and suffix
                                // "_X" gives "A_Door_X". A null prefix or suffix adds nothing to
                                // the string.
                                familyOldName = familyOldName.Replace(RemoveWord, "");
                            }
                            var finalName = PrefixName + familyOldName + SuffixName;
                            fSym.Name = finalName;
                        }
                        else
                        {
                            // An unedited name is skipped without being assigned again. The row is
                            // still rebuilt, so the grid keeps every type.
                            if (fSym.Name == familyOldName)
                            {
                                FamilyExtension unchangedRow = new FamilyExtension(_doc, fSym);
                                FamilySymbolExtensions.Add(unchangedRow);
                                // Records the type's family in the static
                                // TransferFamiliesVm.FamilyTransfer, the same as for a renamed
                                // type.
                                TransferFamiliesVm.FamilyTransfer = fSym.Family;
                                continue;
                            }

                            fSym.Name = familyOldName;
                        }
                        FamilyExtension fExtension = new FamilyExtension(_doc, fSym);
                        FamilySymbolExtensions.Add(fExtension);
                        TransferFamiliesVm.FamilyTransfer = fSym.Family;
                    }
                    catch (Exception exception)
                    {
                        // One failed rename rolls back every rename made earlier in this
                        // transaction, so the batch is all or nothing, and the grid's rows stay.
                        MyMsgBox.Show("Can not rename family " + fSym.Name + "\n" + exception.Message, "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
                        renameFam.RollBack();
                        // Restores the field to the collection the grid still shows, because it
                        // was replaced with an empty one above. Returning here leaves the window
                        // open.
                        FamilySymbolExtensions = (ObservableCollection<FamilyExtension>)FamilyFiles.ItemsSource;
                        return;
                    }
                }
                renameFam.Commit();
            }
            FamilyFiles.ItemsSource = FamilySymbolExtensions;
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void AboutWPFWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter closes the window just as Escape does and does not run the rename, so
            // ShowDialog returns false unless DialogResult was set.
            if (e.Key == Key.Escape || e.Key == Key.Enter)
            {
                Close();
            }
        }


        private void DeleteFamilyBtn_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                List<FamilyExtension> selectedFamilyExtensions = CreateSelectedExtensions(sender);

                // A single type is deleted without asking; only batches of two or more get a
                // Yes/No prompt.
                if (selectedFamilyExtensions.Count > 1)
                {
                    MessageBoxResult result = MyMsgBox.Show($"Delete {selectedFamilyExtensions.Count} Families?", String.Empty, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.No) return;
                }

                foreach (FamilyExtension fe in selectedFamilyExtensions)
                {
                    {
                        // Each type gets its own transaction. If one delete throws, types deleted
                        // earlier in the loop stay deleted and off the grid, and the remaining
                        // ones are not tried.
                        using (Transaction firstTrans = new Transaction(_doc))
                        {
                            firstTrans.Start("Delete Family");
                            FailureHandlingOptions failOpt = firstTrans.GetFailureHandlingOptions();
                            // The options must carry the preprocessor and be handed back to the
                            // transaction before Delete runs, because failures are processed at
                            // commit.
                            failOpt.SetFailuresPreprocessor(new DeleteWarningSuper());
                            firstTrans.SetFailureHandlingOptions(failOpt);
                            _doc.Delete(fe.FamilySymbol.Id);
                            firstTrans.Commit();
                        }
                        // The row is removed only after a successful commit, so a failed delete
                        // leaves its row in place.
                        FamilySymbolExtensions.Remove(fe);
                    }
                }
                FamilyFiles.ItemsSource = FamilySymbolExtensions;
            }
            catch (Exception exception)
            {
                MyMsgBox.Show(exception.ToString(), "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
            }


        }

        private List<FamilyExtension> CreateSelectedExtensions(object sender)
        {
            IList selecteditems = FamilyFiles.SelectedItems;
            List<FamilyExtension> famEx = new List<FamilyExtension>();

            // With zero or one selected row, the clicked button's own row is used, even if a
            // different row is selected. With two or more, the whole selection is used whether or
            // not it holds the clicked row.
            if (selecteditems.Count < 2)
            {
                // The cast assumes the handler is wired to a Button inside a grid row.
                Button b = (Button)sender;

                DataGridRow row = b.GetParent<DataGridRow>();
                FamilyExtension fe = (FamilyExtension)row.Item;
                famEx.Add(fe);
            }
            else
            {
                foreach (object item in selecteditems)
                {
                    FamilyExtension fEx = (FamilyExtension)item;
                    famEx.Add(fEx);
                }
            }

            return famEx;
        }

        private void DuplicateBtn_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                List<FamilyExtension> selectedFamilyExtensions = CreateSelectedExtensions(sender);
                if (selectedFamilyExtensions.Count > 1)
                {
                    MessageBoxResult result = MyMsgBox.Show($"Duplicate {selectedFamilyExtensions.Count} Families?", String.Empty, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.No) return;
                }

                foreach (FamilyExtension fe in selectedFamilyExtensions)
                {
                    // This list is gathered again for each type, so a name taken by a duplicate
                    // made earlier in the loop is seen. Names are checked against every family
                    // type in the document.
                    List<FamilySymbol> allFamList = new FilteredElementCollector(_doc).OfClass(typeof(FamilySymbol)).WhereElementIsElementType().Cast<FamilySymbol>().ToList();

                    using (Transaction firstTrans = new Transaction(_doc))
                    {
                        firstTrans.Start("Duplicate Family");
                        FailureHandlingOptions failOpt = firstTrans.GetFailureHandlingOptions();
                        failOpt.SetFailuresPreprocessor(new DeleteWarningSuper());
                        firstTrans.SetFailureHandlingOptions(failOpt);

                        //Rename
                        FamilySymbol fs = fe.FamilySymbol;
                        string oldName = fs.Name;
                        int t = 0;
                        string newName = oldName + "_Dup" + t;
                        // Trace for "W1" with "W1_Dup0" taken: the first pass rebuilds "W1_Dup0"
                        // with t at 0 and sets t to 1, and the second pass builds "W1_Dup1". If
                        // that name is free, the loop ends there.
                        while (allFamList.Any(fa => fa.Name == newName))
                        {
                            newName = oldName + "_Dup" + t;
                            t++;
                        }
                        FamilySymbol famDup = (FamilySymbol)fs.Duplicate(newName);
                        FamilyExtension feNew = new FamilyExtension(_doc, famDup);
                        TransferFamiliesVm.FamilyTransfer = fs.Family;
                        firstTrans.Commit();
                        // The new row is added only after the commit. If a later type throws, the
                        // rows for types already duplicated stay.
                        FamilySymbolExtensions.Add(feNew);
                    }
                }
                FamilyFiles.ItemsSource = FamilySymbolExtensions;
            }
            catch (Exception exception)
            {
                MyMsgBox.Show(exception.ToString(), "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
            }

        }

        private void SelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // When the grid has two or more rows, this makes the row buttons act on every type.
            FamilyFiles.SelectAllCells();
        }

        private void SelectNone_Checked(object sender, RoutedEventArgs e)
        {
            FamilyFiles.UnselectAllCells();
        }
    }
}
