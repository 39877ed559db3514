/*
 * CLS-compliant enumeration where HeadOffice is 1, whereas in EntityReferenceScheme it is 2.
 */
namespace Calrevel.PelvoLor {
    [System.CLSCompliant(true)]
    public enum MediaDataReferenceScheme
    {
        Cinema = 0,
        HeadOffice = 1,
    }
}
