using PRIRETIA.ACE.DEM;

namespace PRIRETIA.ACE.DEM.OS
{
    internal enum OSTypeCodeConst
    {
        /// <summary>
        /// Negative sentinel for any release outside the three numbered ones.
        /// </summary>
        OTHEROS = -1,
        W2K = 0,
        XP = 1,
        LH = 2
    }
}
