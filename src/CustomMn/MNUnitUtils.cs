namespace LanvoRo.CustomMn
{
    /// <summary>
    /// Length conversion from Revit's internal feet to millimetres.
    /// </summary>
    public static class MNUnitUtils
    {
        private const double MmPerFoot = 304.8;

        /// <summary>
        /// Feet to millimetres, the unit the level label prints.
        /// </summary>
        public static double FeetToMm(this double feet) => feet * MmPerFoot;
    }
}
