/*
 * Plain property bag with no logic of its own. It carries string codes, types, a seat, a status,
 * integer area, screen and sequence values, a link total, and three reference strings. It is the
 * element type of CdnMediaMetaDataSet.EntityLinks.
 */
using System;

namespace Calrevel.PelvoLor.ApiEntities.MediaClient
{
    public class CdnEntityLink
    {
        public string MediaCode { get; set; }

        public string EntityType { get; set; }

        public string EntityCode { get; set; }

        public string MediaSetType { get; set; }

        public string Seat { get; set; }

        public string Status { get; set; }

        public int Area { get; set; }

        public int Screen { get; set; }

        public int Sequence { get; set; }

        public int TotalLinksForEntity { get; set; }

        public String CinemaReference { get; set; }

        public String GlobalReference { get; set; }

        public String HeadOfficeReference { get; set; }
    }
}
