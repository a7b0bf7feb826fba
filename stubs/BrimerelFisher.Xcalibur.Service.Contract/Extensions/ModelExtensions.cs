// Stand-in for the model extensions of the instrument software (not available here); see
// README.md. The extension data of a sequence is kept as JSON in its private user label 14.
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Xcalibur.Common.Models.Experiment;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using BrimerelFisher.Xcalibur.Sequence.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brimerel.Xcalibur.Common.Models.Extensions
{
    /// <summary>
    /// Helpers for capabilities and sequence extension data.
    /// </summary>
    public static class CapabilityExtensions
    {
        /// <summary>
        /// The private user label that holds the extension data.
        /// </summary>
        public const int ExtensionInfoLabelIndex = 14;

        /// <summary>
        /// The single capability types set in a combined value, lowest first; None gives an empty list.
        /// </summary>
        public static List<CapabilityTypes> CapabilityFlagsToList(this CapabilityTypes capabilityTypes)
        {
            return Enum.GetValues(typeof(CapabilityTypes))
                .Cast<CapabilityTypes>()
                .Where(type => IsSingleFlag(type) && capabilityTypes.HasFlag(type))
                .ToList();
        }

        /// <summary>
        /// The extension data of the sequence; null when the label is blank.
        /// </summary>
        /// <exception cref="JsonException">The label is not extension data, or names a type that
        /// is not a model of this library.</exception>
        public static SequenceExtensionInfo GetExtensionInfo(this ISequenceInfo sequenceInfo)
        {
            var json = sequenceInfo.UserPrivateLabel[ExtensionInfoLabelIndex];
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<SequenceExtensionInfo>(json, CreateSettings());
        }

        /// <summary>
        /// Stores the extension data in the sequence; null clears it.
        /// </summary>
        public static void SetExtensionInfo(this ISequenceInfo sequenceInfo, SequenceExtensionInfo extensionInfo)
        {
            sequenceInfo.UserPrivateLabel[ExtensionInfoLabelIndex] =
                extensionInfo == null ? string.Empty : JsonConvert.SerializeObject(extensionInfo, CreateSettings());
        }

        private static bool IsSingleFlag(CapabilityTypes type)
        {
            var value = (int)type;
            return value != 0 && (value & (value - 1)) == 0;
        }

        private static JsonSerializerSettings CreateSettings()
        {
            return new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                SerializationBinder = new ModelTypesBinder()
            };
        }

        /// <summary>
        /// Resolves "$type" names to the experiment and capability models of this library only
        /// (with primitives and generic collections of them), so that extension data read from a
        /// sequence file cannot create other types.
        /// </summary>
        private sealed class ModelTypesBinder : ISerializationBinder
        {
            private readonly DefaultSerializationBinder _default = new DefaultSerializationBinder();

            public Type BindToType(string assemblyName, string typeName)
            {
                var type = _default.BindToType(assemblyName, typeName);
                if (!IsPermitted(type))
                {
                    throw new JsonSerializationException("Type '" + typeName + "' is not permitted in sequence extension data.");
                }

                return type;
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                _default.BindToName(serializedType, out assemblyName, out typeName);
            }

            private static bool IsPermitted(Type type)
            {
                if (type == null)
                {
                    return false;
                }

                if (type.IsArray)
                {
                    return IsPermitted(type.GetElementType());
                }

                if (type.IsGenericType)
                {
                    var definition = type.GetGenericTypeDefinition();
                    return (definition.Namespace == "System.Collections.Generic" || IsModelType(definition))
                        && type.GetGenericArguments().All(IsPermitted);
                }

                return type.IsPrimitive || type.IsEnum || type == typeof(string) || IsModelType(type);
            }

            /// <summary>
            /// A type of the experiment and capability models of this library.
            /// </summary>
            private static bool IsModelType(Type type)
            {
                return type.Assembly == typeof(SequenceExtensionInfo).Assembly
                    && (type.Namespace ?? string.Empty).StartsWith(typeof(SequenceExtensionInfo).Namespace, StringComparison.Ordinal);
            }
        }
    }
}
