namespace SelvaNix
{
    /// <summary>
    /// Constants shared by the hanger tools.
    /// </summary>
    class LibGlobal
    {
        /// <summary>
        /// One millimetre in feet, Revit's internal length unit.
        /// </summary>
        public const double MmToFeet = 1 / 304.8;
    }
}
