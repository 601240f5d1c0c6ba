/*
 * Integer codes for operating system types; minus one marks any other system.
 */
using PRIRETIA.ACE.DEM;

namespace PRIRETIA.ACE.DEM.OS
{
    public enum OSTypeCodeConst
    {
        OTHEROS = -1,
        W2K = 0,
        OSTYPE_XP = 1,
        OSTYPE_LH = 2
    }
}
