/*
 * Parses strings, and objects by their text, into bool, int or double, giving false or 0 whenever
 * parsing fails or the input is null.
 */
namespace EvreTix.Common
{
    public class DataConverter
    {
        public static bool CBool(string input)
        {
            bool result;
            bool.TryParse(input, out result);
            return result;
        }
        public static int CLng(string input)
        {
            int result;
            int.TryParse(input, out result);
            return result;
        }
        public static int CLng(object input)
        {
            // A null object is passed on as null, which yields 0.
            return CLng(input == null ? null : input.ToString());
        }
        public static double CDouble(string input)
        {
            double result;
            double.TryParse(input, out result);
            return result;
        }
    }
}
