// Stand-in for the media library service (the CDN), which can't be had here. It serves only what
// Calrevel.PelvoLor calls: chunked uploads, downloads and the media client's metadata call, over
// the files kept in one store folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Calrevel.PelvoLor.ApiEntities.MediaClient;
using Calrevel.PelvoLor.FileTransfer;
using Calrevel.PelvoLor.HttpClient.Serializers;

namespace Calrevel.PelvoLor.Stubs
{
    public class MediaLibraryService : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _storeFolder;
        private readonly JavaScriptJsonSerializer _serializer = new JavaScriptJsonSerializer();
        private readonly Dictionary<string, SortedDictionary<int, byte[]>> _chunks = new Dictionary<string, SortedDictionary<int, byte[]>>();

        public static void Main(string[] args)
        {
            new MediaLibraryService(args[0], args[1]);
            Console.WriteLine("Media library stand-in listening on {0}, storing in {1}", args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        public MediaLibraryService(string urlPrefix, string storeFolder)
        {
            _storeFolder = Directory.CreateDirectory(storeFolder).FullName;
            _listener.Prefixes.Add(urlPrefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    context.Response.StatusCode = Handle(context.Request, out var body);
                    if (body != null)
                        context.Response.OutputStream.Write(body, 0, body.Length);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// Gives the status and, on success, the body, so that nothing is written before the status
        /// is set.
        /// </summary>
        private int Handle(HttpListenerRequest request, out byte[] body)
        {
            body = null;
            var path = request.Url.AbsolutePath;
            if (request.HttpMethod == "POST" && path.StartsWith("/media/data/put/"))
                return PutChunk(Uri.UnescapeDataString(path.Substring("/media/data/put/".Length)), request);

            if (request.HttpMethod == "GET" && path.StartsWith("/media/data/get/"))
            {
                var stored = FindStoredFile(Uri.UnescapeDataString(path.Substring("/media/data/get/".Length)));
                if (stored == null)
                    return 404;
                body = File.ReadAllBytes(stored.FullName);
                return 200;
            }

            if (request.HttpMethod == "POST" && path == "/api/mediaclient/GetMediaMetaData")
            {
                var profile = _serializer.Deserialize<CdnLoadingProfile>(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
                body = Encoding.UTF8.GetBytes(_serializer.Serialize(GetMediaMetaData(profile ?? new CdnLoadingProfile())));
                return 200;
            }

            return 404;
        }

        /// <summary>
        /// Keeps the chunk by its number; once all of them are there, joins them in number order
        /// into the stored file for the reference.
        /// </summary>
        private int PutChunk(string reference, HttpListenerRequest request)
        {
            var encodedMetaData = request.QueryString["chunkMetaData"];
            var metaData = encodedMetaData == null ? null : new RobustFileUploaderChunkMetaData(encodedMetaData);
            if (metaData == null || !metaData.IsValid)
                return 400;

            var key = reference + "|" + metaData.VirtualFileName;
            if (!_chunks.TryGetValue(key, out var chunks))
                _chunks[key] = chunks = new SortedDictionary<int, byte[]>();
            chunks[metaData.ChunkNumber] = ReadMultipartFile(request);

            if (chunks.Count == metaData.ChunksTotal)
            {
                _chunks.Remove(key);
                FindStoredFile(reference)?.Delete();
                File.WriteAllBytes(Path.Combine(_storeFolder, reference + Path.GetExtension(metaData.VirtualFileName)), chunks.Values.SelectMany(c => c).ToArray());
            }
            return 200;
        }

        /// <summary>
        /// The file's bytes from the multipart body that WebClient.UploadFile sends: after the part's
        /// headers, up to the closing boundary.
        /// </summary>
        private static byte[] ReadMultipartFile(HttpListenerRequest request)
        {
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            var bytes = body.ToArray();
            var boundary = request.ContentType.Substring(request.ContentType.IndexOf("boundary=", StringComparison.Ordinal) + "boundary=".Length);
            // Latin-1 maps each byte to one char, so string positions are byte positions.
            var text = Encoding.GetEncoding("ISO-8859-1").GetString(bytes);
            var start = text.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4;
            var end = text.IndexOf("\r\n--" + boundary, start, StringComparison.Ordinal);
            return bytes.Skip(start).Take(end - start).ToArray();
        }

        private FileInfo FindStoredFile(string reference)
        {
            return new DirectoryInfo(_storeFolder).GetFiles()
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f.Name) == reference);
        }

        /// <summary>
        /// One media set per code before the first '_' of the stored references, limited to the
        /// profile's set types when it names any; the stand-in keeps no entity links.
        /// </summary>
        private CdnMediaMetaDataSet GetMediaMetaData(CdnLoadingProfile profile)
        {
            var sets = new DirectoryInfo(_storeFolder).GetFiles()
                .Select(f => new { File = f, Reference = Path.GetFileNameWithoutExtension(f.Name) })
                .GroupBy(f => f.Reference.Split('_')[0])
                .Where(g => profile.MediaSetTypesToLoad.Count == 0 || profile.MediaSetTypesToLoad.Contains(g.Key, StringComparer.OrdinalIgnoreCase))
                .Select(g => new CdnMediaSet
                {
                    Code = g.Key,
                    Name = g.Key,
                    MediaSetType = g.Key,
                    Items = g.Select(f => new CdnMediaData
                    {
                        Code = f.Reference.Substring(f.Reference.IndexOf('_') + 1),
                        Hopk = f.Reference,
                        Extension = f.File.Extension,
                        DateLastModified = f.File.LastWriteTime
                    }).ToArray()
                });
            return new CdnMediaMetaDataSet { EntityLinks = new CdnEntityLink[0], MediaSets = sets.ToArray() };
        }
    }
}
