namespace Meltazo
{
    /// <summary>
    /// Holds the effect modes the SBX page's effect overlay (THXEffectWindow) can show.
    /// </summary>
    public static class THXEffectControl
    {
        public enum THXEffectMode
        {
            THXEffectSurround,
            THXEffectCrystalizer,
            THXEffectBass,
            THXEffectDialogPlus,
            THXEffectSmartVolume
        }
    }
}
