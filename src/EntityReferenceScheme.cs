/*
 * CLS-compliant enumeration of three reference schemes with explicit values 0 to 2.
 */
namespace Calrevel.PelvoLor {
    [System.CLSCompliant(true)]
    public enum EntityReferenceScheme
    {
        Cinema = 0,
        Global = 1,
        HeadOffice = 2
    }
}
