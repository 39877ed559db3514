/*
 * Adapts JavaScriptSerializer to IJsonSerializer and adds null handling. A null object serializes
 * to an empty string, and a null or empty string deserializes to default(T), so a null passes
 * through unchanged.
 */
using System.Web.Script.Serialization;

namespace Calrevel.PelvoLor.HttpClient.Serializers
{
    public class JavaScriptJsonSerializer : IJsonSerializer
    {
        private readonly JavaScriptSerializer _serializer;

        public JavaScriptJsonSerializer()
        {
            _serializer = new JavaScriptSerializer();
        }

        public T Deserialize<T>(string jsonToDeserialize)
        {
            if (string.IsNullOrEmpty(jsonToDeserialize))
                return default(T);

            return _serializer.Deserialize<T>(jsonToDeserialize);
        }

        public string Serialize(object objectToSerialize)
        {
            if (objectToSerialize == null)
                return string.Empty;

            return _serializer.Serialize(objectToSerialize);
        }
    }
}
