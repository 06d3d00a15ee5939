/*
 * Fixed product settings used by the activation request: the product ID sent as a string, the
 * display name, the purchase link and the license IDs to activate. IHLicenses holds one entry, so
 * ActivateKey fills only its first license slot.
 */
using System.Windows;

namespace PelriZo
{
    class ProdInfo
    {
        public enum ProductID : uint
        {
            BLASTERX_ACOUSTIC_ENGINE_LITE,
            BLASTERX_ACOUSTIC_ENGINE,
        };

        public const ProductID prodID = ProductID.BLASTERX_ACOUSTIC_ENGINE_LITE;
        public const string strProdName = "BlasterX Acoustic Engine";
        public const LicenseID ProdLicID = LicenseID.CTLO3H65X2;
        public const string strLicID = "CTLO3H65X2";
        public const string strProdLink = "http://www.contoso.example/swredir/sws/go.aspx?action=5&pack=SBXAEL";

        /// <summary>
        /// Mutable static array; ActivateKey reads at most five entries and needs index 0 to exist.
        /// </summary>
        static public string[] IHLicenses = 
        {
            strLicID
        };


        public static ProductID GetProdID()
        {
            return prodID;
        }

        public static string GetProdIDStr()
        {
            // A literal equal to prodID's enum name rather than prodID formatted as text, so it
            // must be changed along with prodID.
            return "BLASTERX_ACOUSTIC_ENGINE_LITE";
        }
 
        public static string GetProdName()
        {
            return strProdName;
        }
        
        public static string GetProdLink()
        {
            return strProdLink;
        }
    }
}
