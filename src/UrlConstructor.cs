using System;

namespace Calrevel.PelvoLor
{
    public class UrlConstructor
    {
        private readonly string _cdnUri;

        public UrlConstructor(Uri cdnUri)
        {
            // Trailing slashes are trimmed because each format below adds its own "/"; a null base
            // gives "", and new Uri then throws on the relative result.
            _cdnUri = cdnUri == null ? "" : cdnUri.ToString().TrimEnd('/', '\\');
        }

        public UrlConstructor(string cdnUri)
        {
            _cdnUri = cdnUri == null ? "" : cdnUri.TrimEnd('/', '\\');
        }

        /// <summary>
        ///     Get a URL that can be used by a client to retrieve the specified media data reference. Media
        ///     data references are specified by the MediaSetCode_MediaCode (i.e. the row's HOPK field).
        /// </summary>
        public Uri CreateDataGetUrl(string mediaDataReference)
        {
            return CreateDataGetUrl(mediaDataReference, null);
        }

        /// <summary>
        /// A null scheme is sent as the enum's default value, so the query string always carries
        /// referenceScheme.
        /// </summary>
        public Uri CreateDataGetUrl(string mediaDataReference, MediaDataReferenceScheme? referenceScheme)
        {
            return
                new Uri(string.Format(
                    "{0}/media/data/get/{1}?referenceScheme={2}",
                    _cdnUri,
                    mediaDataReference,
                    referenceScheme.GetValueOrDefault()));
        }

        /// <summary>
        ///     Get a URL that can be used by a client to save new media data to the media library.
        /// </summary>
        public Uri CreateDataPutUrl(string mediaDataReference)
        {
            return new Uri(string.Format("{0}/media/data/put/{1}", _cdnUri, mediaDataReference));
        }


        /// <remarks>
        /// THIS WILL BECOME OBSOLETE - WE IN THE PROCESS OF CONVERTING TO THE NEW MEDIA/ENTITY/GET REST FORMAT. YOU
        /// SHOULD USE CreateEntityGetUrl METHOD INSTEAD WHICH SUPPORTS THE OLD AND NEW CALLING FORMATS. Yay!.
        /// </remarks>
        public Uri CreateEntityGetUrlLegacy(CdnMediaType imageType, string id, int width, int height, bool showIfEmpty = false, int sequenceNumber = -1)
        {
            // An empty id gives null unless showIfEmpty is set; in that case the URL has an empty
            // id segment.
            if (!showIfEmpty)
            {
                if (string.IsNullOrEmpty(id))
                {
                    return null;
                }
            }

            var url = string.Format("{0}/Image/Entity/{1}/{2}?width={3}&height={4}", _cdnUri, imageType, id ?? string.Empty, width, height);

            // Only positive sequence numbers are added; the default of -1 and 0 leave the
            // parameter out.
            if (sequenceNumber > 0)
                url = url + "&sequenceNumber=" + sequenceNumber;

            return new Uri(url);
        }


        /// <summary>
        /// The reference is inserted without escaping, so characters such as '/' or '?' change the
        /// path.
        /// </summary>
        public Uri CreateEntityGetUrl(CdnMediaType imageType, string entityReference)
        {
            var url = string.Format("{0}/media/entity/get/{1}/{2}", _cdnUri, imageType, entityReference);
            return new Uri(url);
        }

        public Uri CreateEntityGetUrl(CdnMediaType imageType, string entityReference, EntityReferenceScheme referenceScheme)
        {
            var url = string.Format("{0}/media/entity/get/{1}/{2}?referenceScheme={3}", _cdnUri, imageType, entityReference, referenceScheme);
            return new Uri(url);
        }

        public Uri CreateMediaClientMetaDataUrl()
        {
            return new Uri(string.Format("{0}/api/mediaclient/GetMediaMetaData", _cdnUri));
        }
    }
}
