namespace LanvoRo.CustomMn
{
    /// <summary>
    /// Length conversions between Revit's internal feet and millimetres.
    /// </summary>
    public static class MNUnitUtils
    {
        private const double MmPerFoot = 304.8;

        /// <summary>
        /// Feet to millimetres, the unit the level label prints.
        /// </summary>
        public static double FeetToMeter(this double feet) => feet * MmPerFoot;

        public static double MmToFeet(double mm) => mm / MmPerFoot;
    }
}
