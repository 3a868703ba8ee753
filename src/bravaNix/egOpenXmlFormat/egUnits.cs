/*
 * Converts lengths between inches, points and millimetres, using 72 points and 25.4 millimetres
 * per inch. The conversions between points and millimetres go through inches.
 */
namespace obriLix.bravaNix.egOpenXmlFormat
{
    public class egUnits
    {
        #region static methods
        public static double Inches2Points(double inches)
        {
            return inches * 72.0;
        }
        public static double Points2Inches(double points)
        {
            return points / 72.0;
        }
        public static double Inches2Millimetres(double inches)
        {
            return inches * 25.4;
        }
        public static double Millimetres2Inches(double millimetres)
        {
            return millimetres / 25.4;
        }
        public static double Millimetres2Points(double millimetres)
        {
            // Divides by 25.4, then multiplies by 72: 25.4 mm gives 1 inch and 72 points, and 10
            // mm gives about 28.35 points.
            return Inches2Points(Millimetres2Inches(millimetres));
        }
        public static double Points2Millimetres(double points)
        {
            return Inches2Millimetres(Points2Inches(points));
        }
        #endregion
    }
}
