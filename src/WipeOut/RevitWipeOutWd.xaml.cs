/*
 * Runs a wipe of a Revit document from a WPF dialog. Check boxes bound to the view model choose
 * which groups of elements go, and OK deletes each chosen group in turn while a progress bar and a
 * text line for that group track it. Each group's elements are collected from the document on
 * first use, unless a picker handler has already stored a user-picked list in the matching field,
 * so a picker must run before OK to narrow a group. Most groups delete one id at a time through
 * the view model's DeleteElementId and sum its return values, but models are deleted here inside a
 * single transaction. The shared _nDeleted counter is reset at the start of each group and drives
 * both the bar value and the view model's Percent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.LanvoRoConnect;
using LanvoRo.LanvoRoMessageBox;
using LanvoRo.Others;
using LanvoRo.ThisApp;
using LanvoRo.WipeOut.Windows;

namespace LanvoRo.WipeOut;

/// <summary>
///  Interaction logic for RevitWipeOutWd.xaml
/// </summary>
public partial class RevitWipeOutWd
{
    private readonly RevitWipeOutVm _viewModel;
    /// <summary>
    /// Each id list is filled either by a picker handler or, while still null, by the matching wipe
    /// step; once set it is reused and not collected again.
    /// </summary>
    private List<ElementId> _importIds;
    private List<ElementId> _levelIds;
    private List<ElementId> _linkIds;
    /// <summary>
    /// Holds elements rather than ids because the model step must test each one for being a nested
    /// family instance.
    /// </summary>
    private List<Element> _models;
    /// <summary>
    /// A double so that _nDeleted / Maximum is floating-point division: 3 of 12 gives 0.25, times
    /// 100 is 25, where integer division would give 0.
    /// </summary>
    private double _nDeleted;
    private List<ElementId> _roomIds;
    private List<ElementId> _viewIds;
    private List<ElementId> _imageIds;

    /// <summary>
    /// Binds the window to the view model and sets its icon and title; the view model supplies the
    /// document, the flags and the delete helper used by every step.
    /// </summary>
    public RevitWipeOutWd( RevitWipeOutVm viewModel )
    {
        InitializeComponent();
        _viewModel = viewModel;
        DataContext = viewModel;
        Icon = AppConfig.Instance.IconWindow;
        MainWindow.Title =
            $" PROJECT WIPE-OUT - VER: {AppConfig.AssemVersion}";
    }

    private void btnOk_Click( object sender, RoutedEventArgs e )
    {
        // The groups run in a fixed order on the UI thread: reference planes, models, levels,
        // links, imports, rooms and grids, then images. Models go before levels, and the level
        // step asks for confirmation only when models were not wiped. If any step throws, the
        // window is closed and the error is recorded. The remaining groups are not run.
        try
        {
            // START
            WipeReferencePlanesCmd();

            // THE REST IN ORDER
            WipeModelsCmd();
            WipeAllLevelCmd();
            WipeRevitLinksCmd();
            WipeImportInstancesCmd();
            WipeRoomsCmd();
            WipeImagesCmd();
        }
        catch( Exception ex )
        {
            // The window is closed before the error is shown, and DialogResult is left unset on
            // this path.
            Close();
            new ShowError( ex );
            return;
        }

        // Reached only when every step returned; for a window opened with ShowDialog this also
        // closes it and hands true back to the caller.
        DialogResult = true;
    }

    private void btnCancel_Click( object sender, RoutedEventArgs e )
    {
        // Closes without setting DialogResult and without running any step.
        Close();
    }

    /// <summary>
    ///  Wipeout Reference Planes Command
    /// </summary>
    private void WipeReferencePlanesCmd()
    {
        // Each step returns at once when its flag in the view model is clear.
        if( !_viewModel.WipeReferencePlanes ) return;

        var nCounter = 0;

        // hide combo-box after use
        ReferencePlaneTypes.Visibility = Visibility.Hidden;

        // The first entry of ReferencePlaneTypes limits the step to planes whose Name is exactly
        // "Reference Plane"; any other choice deletes every reference plane in the document.
        if( _viewModel.SelectedRp == _viewModel.ReferencePlaneTypes.FirstOrDefault() )
        {
            var list = new FilteredElementCollector( _viewModel.Doc )
                .OfClass( typeof( ReferencePlane ) )
                .Where( el => el.Name.Equals( "Reference Plane" ) ).ToList();

            var ids = list.Select( el => el.Id ).ToList();

            _nDeleted                  = 0;
            // With no matches Maximum is 0 and the loop doesn't run, so Percent is never divided
            // by zero and the final text reads 0/0.
            ProgressWindow1.Maximum    = ids.Count;
            ProgressWindow1.Visibility = Visibility.Visible;
            P1.Visibility              = Visibility.Visible;
            foreach( var id in ids )
            {
                // nCounter sums what DeleteElementId returns while _nDeleted counts attempts; the
                // final text reports the sum against the attempts.
                nCounter += _viewModel.DeleteElementId( id, "Delete Reference Planes" );
                _nDeleted++;
                _viewModel.Percent = _nDeleted / ProgressWindow1.Maximum * 100;
                // The call is made from the UI thread at Background priority, so queued work of
                // higher priority, such as rendering, runs first and the bar can repaint while
                // this loop holds the thread.
                ProgressWindow1.Dispatcher
                    .Invoke( () => ProgressWindow1.Value = _nDeleted,
                        System.Windows.Threading.DispatcherPriority.Background );
                P1.Text = $"Deleting {_nDeleted}/{ProgressWindow1.Maximum}";
            }
        }
        else
        {
            var collList = new FilteredElementCollector( _viewModel.Doc )
                .OfClass( typeof( ReferencePlane ) ).ToElementIds();


            _nDeleted                  = 0;
            ProgressWindow1.Maximum    = collList.Count;
            ProgressWindow1.Visibility = Visibility.Visible;
            P1.Visibility              = Visibility.Visible;
            foreach( var elId in collList )
            {
                nCounter += _viewModel.DeleteElementId( elId, "Delete Reference Planes" );
                _nDeleted++;
                _viewModel.Percent = _nDeleted / ProgressWindow1.Maximum * 100;
                ProgressWindow1.Dispatcher
                    .Invoke( () => ProgressWindow1.Value = _nDeleted,
                        System.Windows.Threading.DispatcherPriority.Background );
                P1.Text = $"Deleting {_nDeleted}/{ProgressWindow1.Maximum}";
            }
        }

        P1.Text = $"Deleted {nCounter}/{ProgressWindow1.Maximum} Reference Planes";
    }

    /// <summary>
    ///  Wipeout Models Command
    /// </summary>
    private void WipeModelsCmd()
    {
        var i = 0;
        if( _viewModel.WipeModels )
        {
            // Collected only when no picker list is stored: non-type elements that have a
            // category, at least one parameter and phases, and whose category is a model category
            // that can take subcategories, sorted by category name.
            if( _models == null )
            {
                // collect with value
                _models = new FilteredElementCollector( _viewModel.Doc ).WhereElementIsNotElementType()
                    .Where( element => element.Category != null && element.Parameters.Size > 0 &&
                                       element.HasPhases() )
                    .Where( element =>
                        element.Category.CategoryType == CategoryType.Model &&
                        element.Category.CanAddSubcategory ).OrderBy( el => el.Category.Name )
                    .ToList();
            }

            _nDeleted                  = 0;
            ProgressWindow3.Maximum    = _models.Count;
            ProgressWindow3.Visibility = Visibility.Visible;
            // All model deletions share one transaction; the using declaration disposes it when
            // the method ends, which rolls it back if Commit was never reached.
            using var transaction = new Transaction( _viewModel.Doc );
            transaction.Start( "Delete Elements" );
            var failOpt = transaction.GetFailureHandlingOptions();
            // Failures raised while this transaction runs are handed to DeleteWarningSuper before
            // Revit deals with them.
            failOpt.SetFailuresPreprocessor( new
                DeleteWarningSuper() );
            transaction.SetFailureHandlingOptions( failOpt );

            foreach( var el in _models )
            {
                try
                {
                    // A family instance nested in another component is skipped with continue,
                    // which also skips i, _nDeleted and the bar update, so the bar can stop short
                    // of Maximum.
                    if( el is FamilyInstance fi )
                        if( fi.SuperComponent != null )
                        {
                            P3.Text = $"Skip... {_nDeleted}/{ProgressWindow3.Maximum}";
                            continue;
                        }

                    // Deleted by id inside the shared transaction; the text shows _nDeleted before
                    // it is increased, so it lags by one.
                    _viewModel.Doc.Delete( el.Id );
                    P3.Text = $"Deleting... {_nDeleted}/{ProgressWindow3.Maximum}";
                }
                catch( Exception ex )
                {
                    // A failed delete is logged and the loop goes on; the element is still counted
                    // in i and _nDeleted, so the final text reports attempts, not successes.
                    Debug.WriteLine( ex );
                    P3.Text = $"***... {_nDeleted}/{ProgressWindow3.Maximum}";
                }

                i++;
                _nDeleted++;
                _viewModel.Percent = _nDeleted / ProgressWindow3.Maximum * 100;
                ProgressWindow3.Dispatcher
                    .Invoke( () => ProgressWindow3.Value = _nDeleted,
                        System.Windows.Threading.DispatcherPriority.Background );
            }

            // Commit applies every deletion made in the loop at once.
            transaction.Commit();
            P3.Text = $"Deleted {i}/{ProgressWindow3.Maximum} Models!";
        }
    }

    private void WipeAllLevelCmd()
    {
        if( !_viewModel.WipeLevels ) return;

        // collect with value
        if( _levelIds == null )
            _levelIds = new FilteredElementCollector( _viewModel.Doc ).OfClass( typeof( Level ) )
                .Cast<Level>().Select( level => level.Id ).ToList();

        // The question is asked only when models aren't being wiped; answering No returns before
        // any level is deleted, though the collected ids stay cached in _levelIds.
        if( !_viewModel.WipeModels )
        {
            var r = MyMsgBox.Show(
                "Wide All Levels Command will also delete all elements hosting at level\nContinue?",
                "A QUESTION!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question );
            if( r == MessageBoxResult.No ) return;
        }

        var nCounter = 0;
        var collList = _levelIds;

        _nDeleted                  = 0;
        ProgressWindow4.Maximum    = collList.Count;
        ProgressWindow4.Visibility = Visibility.Visible;
        foreach( var elId in collList )
        {
            nCounter += _viewModel.DeleteElementId( elId, "Delete Levels" );
            _nDeleted++;
            _viewModel.Percent = _nDeleted / ProgressWindow4.Maximum * 100;
            ProgressWindow4.Dispatcher
                .Invoke( () => ProgressWindow4.Value = _nDeleted,
                    System.Windows.Threading.DispatcherPriority.Background );
            P4.Text = $"Deleting {_nDeleted}/{ProgressWindow4.Maximum}";
        }

        P4.Text = $"Deleted {nCounter}/{ProgressWindow4.Maximum} Levels!";
    }

    private void WipeRevitLinksCmd()
    {
        if( !_viewModel.WipeRevitLinks ) return;
        // collect with value
        if( _linkIds == null )
        {
            _linkIds = new FilteredElementCollector( _viewModel.Doc ).OfClass( typeof( RevitLinkInstance ) )
                .Cast<RevitLinkInstance>().Select( ins => ins.Id ).ToList();
        }

        var nCounter = 0;
        var collList = _linkIds;

        _nDeleted                  = 0;
        ProgressWindow5.Maximum    = collList.Count;
        ProgressWindow5.Visibility = Visibility.Visible;
        foreach( var elId in collList )
        {
            nCounter += _viewModel.DeleteElementId( elId, "Delete Revit Links" );
            _nDeleted++;
            _viewModel.Percent = _nDeleted / ProgressWindow5.Maximum * 100;
            ProgressWindow5.Dispatcher
                .Invoke( () => ProgressWindow5.Value = _nDeleted,
                    System.Windows.Threading.DispatcherPriority.Background );
            P5.Text = $"Deleting {_nDeleted}/{ProgressWindow5.Maximum}";
        }

        P5.Text = $"Deleted {nCounter}/{ProgressWindow5.Maximum} Revit Links!";

        // delete link type if not have instances on view
        var elList = new FilteredElementCollector( _viewModel.Doc ).OfClass( typeof( RevitLinkInstance ) ).Cast<RevitLinkInstance>()
            .ToList();
        // Link types are then cleaned up from a fresh collection of the instances still in the
        // document and of all link types; these deletions aren't counted in the text above.
        var linkTypeElIds = new FilteredElementCollector( _viewModel.Doc ).OfClass( typeof( RevitLinkType ) ).ToElementIds();
        if( elList.Any() )
        {
            // Ids are compared by their string form. Example: types A and B with one remaining
            // instance of A; A is skipped, while B is shown in a message box that blocks until
            // dismissed and is then deleted.
            var usedTypeIds = elList.CusDistinctBy( ins => ins.GetTypeId() ).Select( ins => ins.GetTypeId() ).ToList();

            foreach( var id in linkTypeElIds )
            {
                if( usedTypeIds.Any( typeId => id.ToString() == typeId.ToString() ) )
                    continue;

                MyMsgBox.Show( id + Environment.NewLine, "LanvoRo Notification!", MessageBoxButton.OK,
                    MessageBoxImage.None );
                _viewModel.DeleteElementId( id, "Delete Link Type" );
            }
        }
        else
        {
            // With no instances left, every link type is deleted without any message.
            foreach( var id in linkTypeElIds ) _viewModel.DeleteElementId( id, "Delete Link Type" );
        }
    }

    private void WipeImportInstancesCmd()
    {
        var nCounter = 0;
        if( _viewModel.WipeImports )
        {
            // As with the other id lists, a picker selection stored earlier takes the place of
            // collecting every ImportInstance.
            if( _importIds == null )
            {
                _importIds = new FilteredElementCollector( _viewModel.Doc ).OfClass( typeof( ImportInstance ) )
                    .Cast<ImportInstance>().Select( ins => ins.Id ).ToList();
            }

            var collList = _importIds;
            _nDeleted                  = 0;
            ProgressWindow6.Maximum    = collList.Count;
            ProgressWindow6.Visibility = Visibility.Visible;
            foreach( var elId in collList )
            {
                nCounter += _viewModel.DeleteElementId( elId, "Delete Imported Element" );
                _nDeleted++;
                _viewModel.Percent = _nDeleted / ProgressWindow6.Maximum * 100;
                ProgressWindow6.Dispatcher
                    .Invoke( () => ProgressWindow6.Value = _nDeleted,
                        System.Windows.Threading.DispatcherPriority.Background );
                P6.Text = $"Deleting {_nDeleted}/{ProgressWindow6.Maximum}";
            }

            P6.Text = $"Deleted {nCounter}/{ProgressWindow6.Maximum} Imported Instance!";
        }
    }

    private void WipeRoomsCmd()
    {
        var nCounter = 0;
        if( _viewModel.WipeRooms )
        {
            // When set by the room picker, the list holds only what the picker returned, and no
            // grids are added to it.
            if( _roomIds == null )
            {
                // collect with value
                var roomIds = new FilteredElementCollector( _viewModel.Doc )
                    .OfCategory( BuiltInCategory.OST_Rooms )
                    .ToElementIds().ToList();
                var gridChainIds = new FilteredElementCollector( _viewModel.Doc )
                    .OfCategory( BuiltInCategory.OST_GridChains )
                    .ToElementIds().ToList();
                var gridIds = new FilteredElementCollector( _viewModel.Doc )
                    .OfClass( typeof( Autodesk.Revit.DB.Grid ) )
                    .ToElementIds().ToList();
                // Rooms come first, then grid chains, then grids; all are deleted under the same
                // transaction name and counted on the one bar.
                var idLists = new List<List<ElementId>> { roomIds, gridChainIds, gridIds };
                _roomIds = idLists.SelectMany( ids => ids ).ToList();
            }

            var collList = _roomIds;
            _nDeleted                  = 0;
            ProgressWindow7.Maximum    = collList.Count;
            ProgressWindow7.Visibility = Visibility.Visible;
            foreach( var elId in collList )
            {
                nCounter += _viewModel.DeleteElementId( elId, "Delete Rooms" );
                _nDeleted++;
                _viewModel.Percent = _nDeleted / ProgressWindow7.Maximum * 100;
                ProgressWindow7.Dispatcher
                    .Invoke( () => ProgressWindow7.Value = _nDeleted,
                        System.Windows.Threading.DispatcherPriority.Background );
                P7.Text = $"Deleting {_nDeleted}/{ProgressWindow7.Maximum}";
            }

            P7.Text = $"Deleted {nCounter}/{ProgressWindow7.Maximum} Rooms & Grids!";
        }
    }

    private void WipeImagesCmd()
    {
        // Images follow the same pattern as imports, using ImageInstance elements.
        if( !_viewModel.WipeImages ) return;
        var nCounter = 0;
        if( _imageIds == null )
            _imageIds = new FilteredElementCollector( _viewModel.Doc ).OfClass( typeof( ImageInstance ) )
                .Cast<ImageInstance>().Select( ins => ins.Id ).ToList();

        var collList = _imageIds;
        _nDeleted                  = 0;
        ProgressWindow8.Maximum    = collList.Count;
        ProgressWindow8.Visibility = Visibility.Visible;
        foreach( var elId in collList )
        {
            nCounter += _viewModel.DeleteElementId( elId, "Delete Images" );
            _nDeleted++;
            _viewModel.Percent = _nDeleted / ProgressWindow8.Maximum * 100;
            ProgressWindow8.Dispatcher
                .Invoke( () => ProgressWindow8.Value = _nDeleted, System.Windows.Threading.DispatcherPriority.Background );
            P8.Text = $"Deleting {_nDeleted}/{ProgressWindow8.Maximum}";
        }

        P8.Text = $"Deleted {nCounter}/{ProgressWindow8.Maximum} Images!";
    }

    #region Button Sets

    private void WipeModelsBtn( object sender, RoutedEventArgs e )
    {
        // IsChecked == false returns only for an unchecked box; an indeterminate (null) box still
        // opens the picker. Each handler below starts the same way.
        if( WipeModels.IsChecked == false ) return;
        var picker = new ElementList( _viewModel.UiDoc );
        // The picker is owned by this window. The same order is used in each picker handler below.
        picker.Owner = MainWindow;
        picker.ShowDialog();
        // Ok is read from the type, not the instance, and starts false each time a picker opens.
        // A picker closed without OK leaves any earlier list in place, or leaves it null so the
        // full collection is used.
        if( !ElementList.Ok ) return;
        // The picked elements replace _models, so WipeModelsCmd deletes these instead of
        // collecting its own list.
        _models = picker.SelectedFamiliesExtension.Select( ex => ex.ElementDoc ).ToList();
    }


    private void WipeLevelsBtn( object sender, RoutedEventArgs e )
    {
        if( WipeLevels.IsChecked == false ) return;
        var picker = new LevelList( _viewModel.UiDoc );
        picker.Owner = MainWindow;
        picker.ShowDialog();
        if( !LevelList.Ok ) return;
        // Stores the picked levels' ids; WipeAllLevelCmd then skips its own collection but still
        // asks its question.
        _levelIds = picker.SelectedFamiliesExtension.Select( ex => ex.Level.Id ).ToList();
    }

    private void WipeLinksBtn( object sender, RoutedEventArgs e )
    {
        if( WipeRevitLinks.IsChecked == false ) return;
        var picker = new LinkList( _viewModel.UiDoc );
        picker.Owner = MainWindow;
        picker.ShowDialog();
        if( !LinkList.Ok ) return;
        // Only link instances are narrowed by this pick; the link-type cleanup in
        // WipeRevitLinksCmd still works on every link type.
        _linkIds = picker.SelectedFamiliesExtension.Select( ex => ex.LinkInstance.Id ).ToList();
    }

    private void WipeCadsBtn( object sender, RoutedEventArgs e )
    {
        if( WipeImports.IsChecked == false ) return;
        var picker = new ImportedList( _viewModel.UiDoc );
        picker.Owner = MainWindow;
        picker.ShowDialog();
        if( !ImportedList.Ok ) return;
        _importIds = picker.SelectedFamiliesExtension.Select( ex => ex.ImportInstanceEl.Id ).ToList();
    }

    private void WipeRoomsBtn( object sender, RoutedEventArgs e )
    {
        if( WipeRoom.IsChecked == false ) return;
        var picker = new RoomList( _viewModel.UiDoc );
        picker.Owner = MainWindow;
        picker.ShowDialog();
        if( !RoomList.Ok ) return;
        // This list replaces the combined rooms-and-grids collection in WipeRoomsCmd.
        _roomIds = picker.SelectedFamiliesExtension.Select( ex => ex.ElementDoc.Id ).ToList();
    }

    private void WipeImagesBtn( object sender, RoutedEventArgs e )
    {
        if( WipeImages.IsChecked == false ) return;
        var picker = new ImageList( _viewModel.UiDoc );
        picker.Owner = MainWindow;
        picker.ShowDialog();
        if( !ImageList.Ok ) return;
        _imageIds = picker.SelectedFamiliesExtension.Select( ex => ex.ImageInstanceEl.Id ).ToList();
    }

    private void SelectClick( object sender, RoutedEventArgs e )
    {
        // The chained assignment is evaluated right to left and gives all eight flags the current
        // SelectAll value.
        if( _viewModel.SelectAll )
        {
            _viewModel.WipeReferencePlanes =
                _viewModel.WipeAllViews =
                    _viewModel.WipeImports =
                        _viewModel.WipeLevels =
                            _viewModel.WipeModels =
                                _viewModel.WipeRevitLinks =
                                    _viewModel.WipeRooms =
                                        _viewModel.WipeImages = true;
        }
        else
        {
            _viewModel.WipeReferencePlanes =
                _viewModel.WipeAllViews =
                    _viewModel.WipeImports =
                        _viewModel.WipeLevels =
                            _viewModel.WipeModels =
                                _viewModel.WipeRevitLinks =
                                    _viewModel.WipeRooms =
                                        _viewModel.WipeImages = false;
        }
    }

    #endregion
}
