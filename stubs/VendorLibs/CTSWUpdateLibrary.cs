// Stands in for the legacy software update tool (CTSWUpdateLibrary): it finds no update.

namespace Meltazo
{
    /// <summary>
    /// The legacy update check. No update source exists for this stand-in, so none is ever found.
    /// </summary>
    public static class CTSWUpdateLibrary
    {
        public static bool CheckSoftwareUpdate()
        {
            return false;
        }

        /// <summary>
        /// With no update found there is nothing to install.
        /// </summary>
        public static void ActivateSoftwareUpdate()
        {
        }
    }
}
