/*
 * Holds where license files are stored and the known license ID strings; WriteLicToFile appends
 * the folder to the common application data path and names each file from a license ID plus the
 * extension below.
 */
namespace PelriZo
{
    static class License
    {
        /// <summary>
        /// The trailing backslash lets a file name be appended directly, and the value is relative,
        /// so it is always joined after the common application data folder.
        /// </summary>
        public const string strLicFolder = "Contoso\\SoftwareLock\\";
        public const string strLicFileExt = "kga";

        public const string strCTLT47H9X2 = "CTLT47H9X2";

        public const string strCTLT21H1X2 = "CTLT21H1X2";

        public const string strCTLT02H0X2 = "CTLT02H0X2";

        public const string strCTLTD2H3X2 = "CTLTD2H3X2";

        public const string strCTLT9SJDX2 = "CTLT9SJDX2";

        public const string strCTLXS2Q3X2 = "CTLXS2Q3X2";

        public const string strCTLO3H65X2 = "CTLO3H65X2";

        public const string strCTLMN34SX2 = "CTLMN34SX2";

        public const string strCTLNBK2HX2 = "CTLNBK2HX2";

        public const string strCTLLAS4HX2 = "CTLLAS4HX2";

        public const string strCTLPS4HTX2 = "CTLPS4HTX2";

        public const string strCTLI37CVX2 = "CTLI37CVX2";

        public const string strCTLUE8XYX2 = "CTLUE8XYX2";

        public const string strCTLS2SR4X2 = "CTLS2SR4X2";
 
    }

    /// <summary>
    /// Each member repeats one of the string constants above; no code converts between the two
    /// forms, so ProdInfo keeps both a LicenseID and a matching string, and the two must be edited
    /// together.
    /// </summary>
    public enum LicenseID : uint
    {
        CTLT47H9X2,
        CTLT21H1X2,
        CTLT02H0X2,
        CTLTD2H3X2,
        CTLT9SJDX2,
        CTLXS2Q3X2,
        CTLO3H65X2,
        CTLMN34SX2,
        CTLNBK2HX2,
        CTLLAS4HX2,
        CTLPS4HTX2,
        CTLI37CVX2,
        CTLUE8XYX2,
        CTLS2SR4X2
    }
}
