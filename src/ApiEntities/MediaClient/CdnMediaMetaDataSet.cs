/*
 * Groups an array of entity links with an array of media sets.
 */
namespace Calrevel.PelvoLor.ApiEntities.MediaClient
{
    public class CdnMediaMetaDataSet
    {
        public CdnEntityLink[] EntityLinks { get; set; }

        public CdnMediaSet[] MediaSets { get; set; }
    }
}
