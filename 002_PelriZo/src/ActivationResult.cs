/*
 * Activation outcome codes, with zero meaning success; ActivateKey casts the integer returned by
 * the HTTP post straight to this type, so these values must match that integer.
 */
using System.Web;
using System.Windows.Interop;

using ObtaRo;
   
namespace PelriZo
{
    // Status of activation
    public enum ActivationResult : int
    {
        Success = 0,
        MaxActivationReach = 1,
        InvalidKey = 2,
        KeyAndProductUnmatch = 3,
        LicenseGenerationFail = 4,
        UnknownError = -1,
        ConnectionError = -2,
        InvalidResponse = -3,
        InvalidErrorCode = -4,
        InsufficientPermision = -5
    };
}
