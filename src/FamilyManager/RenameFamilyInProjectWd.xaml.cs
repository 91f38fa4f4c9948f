/*
 * Renames every family listed in the shared TransferFamiliesVm, taking each new name from the
 * grid's FlName cell. Optionally the name is wrapped with a prefix and suffix after a word is
 * removed. The constructor restores those three texts from a JSON settings file and binds the grid
 * to the view model's AllFamiliesTransfer. The OK handler saves the texts back, renames all
 * families in one transaction and rebuilds that collection so the caller sees the new names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.DataGridLib;
using LanvoRo.LanvoRoConnect;
using LanvoRo.LanvoRoMessageBox;
using LanvoRo.Others;
using LanvoRo.ThisApp;
using Newtonsoft.Json;

namespace LanvoRo.FamilyManager
{
    /// <summary>
    /// Interaction logic for RenameFamilyInProjectWd.xaml
    /// </summary>
    public partial class RenameFamilyInProjectWd : Window, INotifyPropertyChanged
    {
        public UIDocument UiDoc;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name, so a property setter
        /// can call this with no argument.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private TransferFamiliesVm _viewModel;

        public RenameFamilyInProjectWd(TransferFamiliesVm viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = this;
            Icon = AppConfig.Instance.IconWindow;
            RenameFamilyInProject.Title = "RENAME FAMILIES - VER: " + AppConfig.AssemVersion;

            // ReadJson throws when the settings file is missing or unreadable. The exception is
            // dropped, which leaves the three texts null.
            try
            {
                ReadJson();
            }
            catch (Exception ex)
            {

            }

            FamilyFiles.ItemsSource = _viewModel.AllFamiliesTransfer;
        }

        List<ForgeTypeId> forgeTypeIds;
        private IList<ForgeTypeId> groups;

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public string PrefixName { get; set; }
        public string SuffixName { get; set; }
        public string RemoveWord { get; set; }
        public bool AddTexts { get; set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The settings are saved before any rename, so they persist even if renaming
                // fails.
                WriteJson();
                List<Family> families = _viewModel.AllFamiliesTransfer.Select(ex => ex.Family).ToList();
                // The list is replaced with an empty collection and refilled below with one row
                // per family, in the order of the snapshot.
                _viewModel.AllFamiliesTransfer = new ObservableCollection<FamilyExtension>();

                using (Transaction renameFam = new Transaction(_viewModel.Doc))
                {
                    renameFam.Start("Change Family Name");
                    foreach (Family family in families)
                    {
                        try
                        {
                            // The family's row in the grid's own order, which sorting changes.
                            int index = FamilyFiles.Items.IndexOf(FamilyFiles.Items.Cast<FamilyExtension>().First(ex => ex.Family == family));
                            System.Windows.Controls.TextBox oldName = FamilyFiles.GetCellValue(index, 0, "FlName") as System.Windows.Controls.TextBox;
                            string familyOldName = oldName.Text;

                            if (AddTexts)
                            {
                                if (!string.IsNullOrEmpty(RemoveWord))
                                {
                                    familyOldName = familyOldName.Replace(RemoveWord, "");
                                }
                                var finalName = PrefixName + familyOldName + SuffixName;
                                family.Name = finalName;
                            }
                            else
                            {
                                // An unchanged name is skipped so no assignment runs, but the row
                                // is rebuilt anyway.
                                if (familyOldName == family.Name)
                                {
                                    FamilyExtension unchangedRow = new FamilyExtension(_viewModel.Doc, _viewModel.Doc.ActiveView, family);
                                    _viewModel.AllFamiliesTransfer.Add(unchangedRow);
                                    continue;
                                }

                                family.Name = familyOldName;
                            }
                        }
                        catch (Exception exception)
                        {
                            // A failed rename is reported and skipped rather than rolled back. The
                            // loop goes on, the family still gets a row, and the renames that
                            // succeeded are committed.
                            MyMsgBox.Show("Can not rename family " + family.Name + "\n" + exception.Message, "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
                        }
                        FamilyExtension fExtension = new FamilyExtension(_viewModel.Doc, _viewModel.Doc.ActiveView, family);
                        _viewModel.AllFamiliesTransfer.Add(fExtension);
                    }
                    renameFam.Commit();
                }
                FamilyFiles.ItemsSource = _viewModel.AllFamiliesTransfer;
                new AutoClosingMessageBox("Reloading...", "", 500);
                DialogResult = true;
            }
            catch (Exception exception)
            {
                Close();
                new ShowError(exception).Show();
            }
        }

        public void WriteJson()
        {
            RenameClass rc = new RenameClass();

            rc.PrefixName = PrefixName;
            rc.SuffixName = SuffixName;
            // The settings class calls the removed word RemoveName; ReadJson maps it back to
            // RemoveWord.
            rc.RemoveName = RemoveWord;
            string text = JsonConvert.SerializeObject(rc, Formatting.Indented);
            // Overwrites the whole file each time.
            File.WriteAllText(AppConfig.Instance.Paths.RenameFamilyJson, text);
        }

        public void ReadJson()
        {
            string text = File.ReadAllText(AppConfig.Instance.Paths.RenameFamilyJson);
            // A file holding only null yields a null rc and a NullReferenceException on the next
            // line, which the constructor's catch also absorbs.
            RenameClass rc = JsonConvert.DeserializeObject<RenameClass>(text);
            PrefixName = rc.PrefixName;
            SuffixName = rc.SuffixName;
            RemoveWord = rc.RemoveName;
        }
    }
}
