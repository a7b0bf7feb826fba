// Stand-in for the extension-info access of the sequence library (not available here); see
// README.md. The extension info is kept as JSON (with type names) in private label 14 of the
// sequence information, where the experiment manager reads it.
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using Newtonsoft.Json;

namespace BrimerelFisher.Xcalibur.Sequence.Data
{
    /// <summary>
    /// Reads and writes the extension info of a sequence.
    /// </summary>
    public static class SequenceInfoExtensionInfo
    {
        /// <summary>
        /// The private label that holds the extension info.
        /// </summary>
        public const int ExtensionInfoLabelIndex = 14;

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects
        };

        /// <summary>
        /// The extension info of the sequence, or null when it has none.
        /// </summary>
        public static SequenceExtensionInfo GetExtensionInfo(this ISequenceInfo info)
        {
            var json = info?.UserPrivateLabel?[ExtensionInfoLabelIndex];
            return string.IsNullOrWhiteSpace(json)
                ? null
                : JsonConvert.DeserializeObject<SequenceExtensionInfo>(json, Settings);
        }

        /// <summary>
        /// Stores the extension info with the sequence; null removes it.
        /// </summary>
        public static void SetExtensionInfo(this ISequenceInfo info, SequenceExtensionInfo extensionInfo)
        {
            info.UserPrivateLabel[ExtensionInfoLabelIndex] = extensionInfo == null
                ? string.Empty
                : JsonConvert.SerializeObject(extensionInfo, Settings);
        }
    }
}
