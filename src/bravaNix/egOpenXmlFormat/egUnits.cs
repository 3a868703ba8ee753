namespace obriLix.bravaNix.egOpenXmlFormat
{
    /// <summary>
    /// Conversions use 72 points and 25.4 millimetres per inch. The millimetre and point
    /// conversions go through inches, so 25.4 mm gives 1 in, which gives 72 pt.
    /// </summary>
    public class egUnits
    {
        #region static methods
        public static double Inches2Points(double inches)
        {
            var r = inches * 72.0;
            return r;
        }
        public static double Points2Inches(double points)
        {
            var r = points / 72.0;
            return r;
        }
        public static double Inches2Millimetres(double inches)
        {
            var r = inches * 25.4;
            return r;
        }
        public static double Millimetres2Inches(double millimetres)
        {
            var r = millimetres / 25.4;
            return r;
        }
        public static double Millimetres2Points(double millimetres)
        {
            var r = Inches2Points(Millimetres2Inches(millimetres));
            return r;
        }
        public static double Points2Millimetres(double points)
        {
            var r = Inches2Millimetres(Points2Inches(points));
            return r;
        }
        #endregion
    }
}
