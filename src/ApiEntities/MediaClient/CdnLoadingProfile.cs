/*
 * Settable options bag holding a preferred file type, unsupported file types, sales channels,
 * optional session and release dates, the media set types to load, and several filter strings. The
 * nullable dates let a caller leave any date bound unset.
 */
using System;
using System.Collections.Generic;

namespace Calrevel.PelvoLor.ApiEntities.MediaClient
{
    public class CdnLoadingProfile
    {
        /// <summary>
        /// Only these two lists are created here, so they start empty. SalesChannels stays null
        /// until a caller assigns it.
        /// </summary>
        public CdnLoadingProfile()
        {
            MediaSetTypesToLoad = new List<string>();
            UnsupportedFileTypes = new List<string>();
        }

        public string PreferredFileType { get; set; }

        public List<string> UnsupportedFileTypes { get; set; }

        public List<string> SalesChannels { get; set; }

        public DateTime? SessionStartDate { get; set; }

        public DateTime? SessionEndDate { get; set; }

        public DateTime? FilmReleaseDate { get; set; }

        public List<string> MediaSetTypesToLoad { get; set; }

        public string DbAppId { get; set; }

        public string ItemClientIdFilter { get; set; }

        public string AdvertisingProfileClientIdFilter { get; set; }
    }
}
