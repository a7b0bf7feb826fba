// Stand-in for the JSON serializer of the service contracts (not available here); see README.md.
// It writes plain Newtonsoft JSON with "$type" names on objects, the form the sequence extension
// data is read back in.
using Newtonsoft.Json;

namespace BrimerelFisher.Xcalibur.Service.Contract.Utilities
{
    /// <summary>
    /// Serializes objects to JSON that names the type of each object, so that base-typed values
    /// (e.g. capabilities) come back as their own types.
    /// </summary>
    public static class JsonTypeNameSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects
        };

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }
    }
}
