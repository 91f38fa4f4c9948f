/*
 * Deletes Revit views in five groups: general views, sections, schedules, sheets and 3D views. The
 * OK click runs one step per group in a fixed order. Each step acts only if its view-model flag is
 * set. It uses the id list picked earlier or collects one from the document, then deletes each id
 * through the view model while driving its own progress bar and text. The five picker buttons
 * replace a group's cached id list with the user's choice. The view model supplies the flags, the
 * document and the delete call; this window only chooses ids and reports progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using LanvoRo.LanvoRoConnect;
using LanvoRo.WipeOut.Windows;
using MessageBox = System.Windows.MessageBox;

// ReSharper disable ForCanBeConvertedToForeach
// ReSharper disable InconsistentNaming

namespace LanvoRo.WipeOut
{
    /// <summary>
    ///     Interaction logic for ViewWipeOutWd.xaml
    /// </summary>
    public partial class ViewWipeOutWd
    {
        public ViewWipeOutWd(RevitWipeOutVm viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            Icon = AppConfig.Instance.IconWindow;
            MainWindow.Title = @" VIEWS WIPE-OUT - VER: " + AppConfig.AssemVersion;
        }

        /// <summary>
        /// Count of ids tried in the current step, shared by all five steps and reset at the start
        /// of each; it is a double so that the percent division is not truncated.
        /// </summary>
        private readonly RevitWipeOutVm _viewModel;
        private double _nDeleted;
        /// <summary>
        /// The id lists stay null until a picker confirms a choice or the matching step collects
        /// them, so a null list means the whole document.
        /// </summary>
        private List<ElementId> _viewIds;
        private List<ElementId> _sectionViewIds;
        private List<ElementId> _scheduleViewIds;
        private List<ElementId> _sheetViewIds;
        private List<ElementId> _threeDViewIds;

        /// <summary>
        /// The steps run in sequence, and the first exception stops the rest. The window is then
        /// closed and the error shown, without setting DialogResult, so only a full run reports
        /// success.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WipeAllViewsCmd();
                WipeSectionViewsCmd();
                WipeScheduleViewsCmd();
                WipeSheetViewsCmd();
                WipeThreeDViewsCmd();
            }
            catch (Exception ex)
            {
                Close();
                new ShowError(ex);
                return;
            }

            // Reached only when all five steps finish.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void WipeAllViewsCmd()
        {
            if (_viewModel.WipeAllViews)
            {
                // A list already filled by the picker is kept here, so a user choice overrides the
                // document-wide collection.
                if (_viewIds == null)
                {
                    var declaredViewTypes = new List<Type>
                    {
                        typeof(ViewSection),
                        typeof(ViewSchedule),
                        typeof(View3D),
                        typeof(ViewSheet)
                    };

                    // inverted filter: excludes the view classes handled separately
                    var filter = new ElementMulticlassFilter(declaredViewTypes, true);

                    // Keeps only non-template views that have a valid type id, are not browser
                    // views and still resolve in the document; sections, schedules, 3D views and
                    // sheets are left to their own steps.
                    _viewIds = new FilteredElementCollector(_viewModel.Doc)
                        .OfClass(typeof(View))
                        .WhereElementIsNotElementType()
                        // filter for the view based on the above filter
                        .WherePasses(filter)
                        .Cast<View>()
                        .Where(v => v.ViewType != ViewType.ProjectBrowser && v.ViewType != ViewType.SystemBrowser &&
                                    v.GetTypeId() != ElementId.InvalidElementId && !v.IsTemplate)
                        .Select(view => view.Id)
                        .Where(id => _viewModel.Doc.GetElement(id) != null)
                        .ToList();
                }

                // nCounter sums what DeleteElementId reports, while _nDeleted counts the ids tried, so
                // the final text can show fewer deleted than listed.
                var nCounter = 0;
                var viewIds = _viewIds;
                _nDeleted = 0;
                // With an empty list the loop never runs, so the zero maximum is never used as a
                // divisor.
                ProgressWindow2.Maximum = viewIds.Count;
                foreach (var viewId in viewIds)
                {
                    nCounter += _viewModel.DeleteElementId(viewId, "Delete Views");
                    _nDeleted++;

                    // The percent is a floating-point ratio: with 3 of 12 ids tried it is 3 / 12 *
                    // 100 = 25.
                    _viewModel.Percent = _nDeleted / ProgressWindow2.Maximum * 100;
                    // Invoking on the dispatcher at Background priority lets queued
                    // higher-priority work, such as rendering, run first, so the bar can repaint
                    // while this loop still holds the UI thread.
                    ProgressWindow2.Dispatcher.Invoke(() => ProgressWindow2.Value = _nDeleted,
                        System.Windows.Threading.DispatcherPriority.Background);

                    P2.Text = $"Deleting {_nDeleted}/{ProgressWindow2.Maximum}";
                }

                P2.Text = $"Deleted {nCounter}/{ProgressWindow2.Maximum} Views";
            }
        }

        private void WipeSectionViewsCmd()
        {
            if (_viewModel.WipeSectionViews)
            {
                if (_sectionViewIds == null)
                {
                    // Unlike the general list, sections are taken without a template or type
                    // check: every ViewSection instance is collected.
                    _sectionViewIds = new FilteredElementCollector(_viewModel.Doc)
                        .OfClass(typeof(ViewSection))
                        .WhereElementIsNotElementType()
                        .Cast<ViewSection>()
                        .Select(view => view.Id)
                        .ToList();
                }

                var nCounter = 0;
                var viewIds = _sectionViewIds;
                // The shared counter restarts here; without the reset it would carry over the
                // count from the general-views step and skew this bar and percent.
                _nDeleted = 0;
                ProgressWindow3.Maximum = viewIds.Count;
                foreach (var viewId in viewIds)
                {
                    nCounter += _viewModel.DeleteElementId(viewId, "Delete Views");
                    _nDeleted++;

                    _viewModel.Percent = _nDeleted / ProgressWindow3.Maximum * 100;
                    ProgressWindow3.Dispatcher.Invoke(() => ProgressWindow3.Value = _nDeleted,
                        System.Windows.Threading.DispatcherPriority.Background);

                    P3.Text = $"Deleting {_nDeleted}/{ProgressWindow3.Maximum}";
                }

                P3.Text = $"Deleted {nCounter}/{ProgressWindow3.Maximum} Views";
            }
        }
        
        private void WipeScheduleViewsCmd()
        {
            if (_viewModel.WipeScheduleViews)
            {
                if (_scheduleViewIds == null)
                {
                    // Every ViewSchedule instance is collected with no further filter.
                    _scheduleViewIds = new FilteredElementCollector(_viewModel.Doc)
                        .OfClass(typeof(ViewSchedule))
                        .WhereElementIsNotElementType()
                        .Cast<ViewSchedule>()
                        .Select(view => view.Id)
                        .ToList();
                }

                var nCounter = 0;
                var viewIds = _scheduleViewIds;
                _nDeleted = 0;
                ProgressWindow4.Maximum = viewIds.Count;
                foreach (var viewId in viewIds)
                {
                    nCounter += _viewModel.DeleteElementId(viewId, "Delete Views");
                    _nDeleted++;

                    _viewModel.Percent = _nDeleted / ProgressWindow4.Maximum * 100;
                    ProgressWindow4.Dispatcher.Invoke(() => ProgressWindow4.Value = _nDeleted,
                        System.Windows.Threading.DispatcherPriority.Background);

                    P4.Text = $"Deleting {_nDeleted}/{ProgressWindow4.Maximum}";
                }

                P4.Text = $"Deleted {nCounter}/{ProgressWindow4.Maximum} Views";
            }
        }
        
        private void WipeSheetViewsCmd()
        {
            if (_viewModel.WipeViewSheets)
            {
                if (_sheetViewIds == null)
                {
                    // Every ViewSheet instance is collected with no further filter.
                    _sheetViewIds = new FilteredElementCollector(_viewModel.Doc)
                        .OfClass(typeof(ViewSheet))
                        .WhereElementIsNotElementType()
                        .Cast<ViewSheet>()
                        .Select(view => view.Id)
                        .ToList();
                }

                var nCounter = 0;
                var viewIds = _sheetViewIds;
                _nDeleted = 0;
                ProgressWindow5.Maximum = viewIds.Count;
                foreach (var viewId in viewIds)
                {
                    nCounter += _viewModel.DeleteElementId(viewId, "Delete Views");
                    _nDeleted++;

                    _viewModel.Percent = _nDeleted / ProgressWindow5.Maximum * 100;
                    ProgressWindow5.Dispatcher.Invoke(() => ProgressWindow5.Value = _nDeleted,
                        System.Windows.Threading.DispatcherPriority.Background);

                    P5.Text = $"Deleting {_nDeleted}/{ProgressWindow5.Maximum}";
                }

                P5.Text = $"Deleted {nCounter}/{ProgressWindow5.Maximum} Views";
            }
        }
        
        private void WipeThreeDViewsCmd()
        {
            if (_viewModel.WipeThreeDViews)
            {
                if (_threeDViewIds == null)
                {
                    _threeDViewIds = new FilteredElementCollector(_viewModel.Doc)
                        .OfClass(typeof(View3D))
                        .WhereElementIsNotElementType()
                        .Cast<View3D>()
                        .Where(view3D => !view3D.Title.Contains("{"))
                        .Select(view => view.Id)
                        .ToList();
                }

                var nCounter = 0;
                var viewIds = _threeDViewIds;
                _nDeleted = 0;
                ProgressWindow6.Maximum = viewIds.Count;
                foreach (var viewId in viewIds)
                {
                    nCounter += _viewModel.DeleteElementId(viewId, "Delete Views");
                    _nDeleted++;

                    _viewModel.Percent = _nDeleted / ProgressWindow6.Maximum * 100;
                    ProgressWindow6.Dispatcher.Invoke(() => ProgressWindow6.Value = _nDeleted,
                        System.Windows.Threading.DispatcherPriority.Background);

                    P6.Text = $"Deleting {_nDeleted}/{ProgressWindow6.Maximum}";
                }

                P6.Text = $"Deleted {nCounter}/{ProgressWindow6.Maximum} Views";
            }
        }

        /// <summary>
        /// Each picker handler opens only when its checkbox is checked. A cancelled picker leaves
        /// the cached list as it was, so a null list still means the whole document at OK time.
        /// </summary>
        private void WipeViewsBtn(object sender, RoutedEventArgs e)
        {
            // Comparing with false lets an indeterminate (null) checkbox state through to the
            // picker.
            if (WipeAllViews.IsChecked == false) return;

            var picker = new ViewList(_viewModel.UiDoc);
            picker.Owner = MainWindow;
            picker.ShowDialog();
            // The confirmation is read from a static flag on the picker class after the modal
            // dialog returns, not from ShowDialog's result.
            if (!ViewList.Ok) return;

            // Each picked entry contributes the id of its View, so the picker's entries must carry
            // a view.
            _viewIds = picker.SelectedFamiliesExtension.Select(ex => ex.View.Id).ToList();
        }
        
        private void WipeSectionBtn(object sender, RoutedEventArgs e)
        {
            // Same pattern as the general-views picker, feeding the section step's list.
            if (WipeSection.IsChecked == false) return;

            var picker = new ViewSectionList(_viewModel.UiDoc);
            picker.Owner = MainWindow;
            picker.ShowDialog();
            if (!ViewSectionList.Ok) return;

            _sectionViewIds = picker.SelectedFamiliesExtension.Select(ex => ex.View.Id).ToList();
        }
        
        private void WipeScheduleBtn(object sender, RoutedEventArgs e)
        {
            if (WipeSchedule.IsChecked == false) return;

            // The schedule picker gets the UI document from the view model, like the others.
            var picker = new ViewScheduleList(_viewModel.UiDoc);
            picker.Owner = MainWindow;
            picker.ShowDialog();
            if (!ViewScheduleList.Ok) return;
            
            _scheduleViewIds = picker.SelectedFamiliesExtension.Select(ex => ex.View.Id).ToList();
        }
        
        private void WipeSheetsBtn(object sender, RoutedEventArgs e)
        {
            if (WipeSheets.IsChecked == false) return;

            // The sheet picker result replaces any earlier sheet list, including one collected by
            // an earlier OK run.
            var picker = new ViewSheetList(_viewModel.UiDoc);
            picker.Owner = MainWindow;
            picker.ShowDialog();
            if (!ViewSheetList.Ok) return;
            
            _sheetViewIds = picker.SelectedFamiliesExtension.Select(ex => ex.View.Id).ToList();
        }
        
        private void WipeThreeDBtn(object sender, RoutedEventArgs e)
        {
            if (WipeThreeD.IsChecked == false) return;

            // The 3D picker's result bypasses the brace filter applied when collecting the whole
            // document.
            var picker = new ViewThreeDList(_viewModel.UiDoc);
            picker.Owner = MainWindow;
            picker.ShowDialog();
            if (!ViewThreeDList.Ok) return;
            
            _threeDViewIds = picker.SelectedFamiliesExtension.Select(ex => ex.View.Id).ToList();
        }
    }
}
