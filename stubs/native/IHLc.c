/* Stands in for the licence library IHLc.DLL: the licence check stays in force, and this
   stand-in has no licence to find, so IsLicenseValid1 always refuses (0). */

#include <windows.h>

__declspec(dllexport) int __cdecl IsLicenseValid1(const WCHAR *strLicenseNo)
{
    return 0;
}
