namespace Calrevel.PelvoLor
{
    /// <summary>
    /// Represents a particular CDN installation. For internal use only, often looked up by
    /// updating service. The exact way a CDN instance operates maybe changed by cdn.ini
    /// settings.
    /// </summary>
    public enum CdnInstance
    {
        /// <summary>
        /// The instance name also names the ini file, so renaming a member changes which file is
        /// read.
        /// </summary>
        Connect,
        Cinema,
        HeadOffice,
    }
}
