namespace Calrevel.PelvoLor.HttpClient {
    /// <summary>
    /// Defines a contract for a JSON Serializer.
    /// </summary>
    public interface IJsonSerializer
    {
        /// <summary>
        /// Type parameter T names the type the JSON text is read into.
        /// </summary>
        T Deserialize<T>(string jsonToDeserialize);

        string Serialize(object objectToSerialize);
    }
}
