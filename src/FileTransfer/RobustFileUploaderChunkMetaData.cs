/*
 * Holds the per-chunk metadata that RobustFileUploader attaches to each request, and converts it
 * to and from a pipe-joined string. The string form is
 * "virtualName|chunkNumber|chunksTotal|fileSize", with numbers in invariant culture, e.g.
 * "ab12.mp4|2|3|2500". IsValid checks the parsed values for consistency.
 */
using System;
using System.Globalization;

namespace Calrevel.PelvoLor.FileTransfer
{
    public class RobustFileUploaderChunkMetaData
    {

        public string VirtualFileName { get; set; }

        public int ChunkNumber { get; set; }

        public int ChunksTotal { get; set; }

        public long FileSizeInBytes { get; set; }

        public RobustFileUploaderChunkMetaData(string encodedUrlParameter)
        {
            // Expects at least four '|'-separated segments in the order written by
            // ToEncodedUrlParameter. Fewer segments throw IndexOutOfRangeException, and
            // non-numeric ones throw FormatException.
            var segments = encodedUrlParameter.Split("|".ToCharArray());
            VirtualFileName = segments[0];
            ChunkNumber = Convert.ToInt32(segments[1]);
            ChunksTotal = Convert.ToInt32(segments[2]);
            FileSizeInBytes = Convert.ToInt64(segments[3]);
        }

        public RobustFileUploaderChunkMetaData(string virtualFileName, int chunkNumber, int chunksTotal, long fileSizeInBytes)
        {
            VirtualFileName = virtualFileName;
            ChunkNumber = chunkNumber;
            ChunksTotal = chunksTotal;
            FileSizeInBytes = fileSizeInBytes;
        }

        public string ToEncodedUrlParameter()
        {
            const string joiner = "|";

            var requestParameters = new[]
            {
                VirtualFileName,
                ChunkNumber.ToString(CultureInfo.InvariantCulture),
                ChunksTotal.ToString(CultureInfo.InvariantCulture),
                FileSizeInBytes.ToString(CultureInfo.InvariantCulture)

            };

            return string.Join(joiner, requestParameters);
        }

        /// <summary>
        /// Valid means a non-empty name, 1 ≤ ChunkNumber ≤ ChunksTotal, and a non-negative size.
        /// For example, 3|3 passes, while 4|3 and 0|3 fail.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (string.IsNullOrEmpty(VirtualFileName))
                    return false;

                if (ChunkNumber <= 0)
                    return false;

                if (ChunkNumber > ChunksTotal)
                    return false;

                if (ChunksTotal <= 0)
                    return false;

                if (FileSizeInBytes < 0)
                    return false;

                return true;
            }
        }
    }
}
