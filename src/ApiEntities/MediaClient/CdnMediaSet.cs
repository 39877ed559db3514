/*
 * Property bag for a media set: its code, name, description, class, type and the items it holds.
 */
namespace Calrevel.PelvoLor.ApiEntities.MediaClient
{
    public class CdnMediaSet
    {
        public CdnMediaSet()
        {
            // Items starts as an empty array rather than null, so a new set can be enumerated
            // without a null check.
            Items = new CdnMediaData[0];
        }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Class { get; set; }

        public string MediaSetType { get; set; }

        public CdnMediaData[] Items { get; set; }
    }
}
