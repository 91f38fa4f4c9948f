using System;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.Others;

namespace LanvoRo.WipeOut
{
    /// <summary>
    /// View model of the element and view wipe-out windows: the active document, the toggles
    /// they bind, the progress figure and the one-element delete both windows count with.
    /// </summary>
    public class RevitWipeOutVm : ViewModelBase
    {
        private bool _wipeReferencePlanes;
        private bool _wipeModels;
        private bool _wipeLevels;
        private bool _wipeRevitLinks;
        private bool _wipeImports;
        private bool _wipeRooms;
        private bool _wipeImages;
        private bool _wipeAllViews;
        private bool _wipeSectionViews;
        private bool _wipeScheduleViews;
        private bool _wipeViewSheets;
        private bool _wipeThreeDViews;
        private bool _selectAll;
        private double _percent;

        public RevitWipeOutVm(UIApplication uiApp)
        {
            UiDoc = uiApp.ActiveUIDocument;
            Doc = UiDoc.Document;
            SelectedRp = ReferencePlaneTypes[0];
        }

        public UIDocument UiDoc { get; }
        public Document Doc { get; }

        /// <summary>
        /// The first entry wipes only the planes named "Reference Plane", the second every
        /// reference plane; the element window compares SelectedRp with the first entry.
        /// </summary>
        public List<string> ReferencePlaneTypes { get; } = new List<string> { "Reference Plane", "All Reference Planes" };
        public string SelectedRp { get; set; }

        // SelectClick sets these from code, so each one notifies its bound toggle.
        public bool WipeReferencePlanes { get => _wipeReferencePlanes; set { _wipeReferencePlanes = value; OnPropertyChanged(); } }
        public bool WipeModels { get => _wipeModels; set { _wipeModels = value; OnPropertyChanged(); } }
        public bool WipeLevels { get => _wipeLevels; set { _wipeLevels = value; OnPropertyChanged(); } }
        public bool WipeRevitLinks { get => _wipeRevitLinks; set { _wipeRevitLinks = value; OnPropertyChanged(); } }
        public bool WipeImports { get => _wipeImports; set { _wipeImports = value; OnPropertyChanged(); } }
        public bool WipeRooms { get => _wipeRooms; set { _wipeRooms = value; OnPropertyChanged(); } }
        public bool WipeImages { get => _wipeImages; set { _wipeImages = value; OnPropertyChanged(); } }
        public bool WipeAllViews { get => _wipeAllViews; set { _wipeAllViews = value; OnPropertyChanged(); } }
        public bool WipeSectionViews { get => _wipeSectionViews; set { _wipeSectionViews = value; OnPropertyChanged(); } }
        public bool WipeScheduleViews { get => _wipeScheduleViews; set { _wipeScheduleViews = value; OnPropertyChanged(); } }
        public bool WipeViewSheets { get => _wipeViewSheets; set { _wipeViewSheets = value; OnPropertyChanged(); } }
        public bool WipeThreeDViews { get => _wipeThreeDViews; set { _wipeThreeDViews = value; OnPropertyChanged(); } }
        public bool SelectAll { get => _selectAll; set { _selectAll = value; OnPropertyChanged(); } }

        /// <summary>
        /// Share of the current group already tried, 0 to 100, shown as the progress text.
        /// </summary>
        public double Percent { get => _percent; set { _percent = value; OnPropertyChanged(); } }

        /// <summary>
        /// Deletes the one element in its own transaction, with its warnings deleted by
        /// DeleteWarningSuper. Returns 1 when it went, 0 when Revit refused the delete; the
        /// transaction is then rolled back, so the document stays as it was.
        /// </summary>
        public int DeleteElementId(ElementId id, string transactionName)
        {
            using var transaction = new Transaction(Doc);
            transaction.Start(transactionName);
            var failOpt = transaction.GetFailureHandlingOptions();
            failOpt.SetFailuresPreprocessor(new DeleteWarningSuper());
            transaction.SetFailureHandlingOptions(failOpt);

            try
            {
                Doc.Delete(id);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                transaction.RollBack();
                return 0;
            }

            transaction.Commit();
            return 1;
        }
    }
}
