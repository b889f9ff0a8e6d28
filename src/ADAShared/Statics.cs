/*
 * Process-wide static state: two data sets, the licence mode flags, the demo length in days and
 * one shared Cryptography.
 */
namespace ADAShared
{
    public class Statics
    {
        public static DataSet Data;
        public static DataSet DataGlobal;
        public static bool ProMode = false;
        public static bool EvalMode = true;
        public static int CyvatoDemoDays = 30;
        public static Cryptography Cryptography;
    }
}
