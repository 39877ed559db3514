/*
 * Declares a single operation that maps a relative path string to another string.
 */
namespace Calrevel.PelvoLor.Configuration {
    public interface ICdnPathMapper
    {
        string MapPath(string relativePath);
    }
}
