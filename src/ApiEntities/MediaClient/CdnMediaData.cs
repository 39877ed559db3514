/*
 * Property bag for one media item: two codes, a last-modified time, a 64-bit Crc32 value and an
 * extension.
 */
using System;

namespace Calrevel.PelvoLor.ApiEntities.MediaClient
{
    public class CdnMediaData
    {
        public string Code { get; set; }

        public string Hopk { get; set; }

        public DateTime DateLastModified { get; set; }

        public long Crc32 { get; set; }

        public string Extension { get; set; }
    }
}
