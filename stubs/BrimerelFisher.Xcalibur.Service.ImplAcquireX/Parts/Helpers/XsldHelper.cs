// Stand-in for the AcquireX experiment file helper (not available here); see README.md. A small
// working replacement on a file format of its own: an experiment (.xsld) is the JSON of an
// AcquireXExperiment (camel-case names, group ids as they are, the experiment type by name) with
// its "schemaVersion":
//   { "schemaVersion": "2", "experimentName": "...", "experimentType": "IPE", "storageFolder": "...",
//     "selectedTrayName": "...", "selectPycoTemplate": false,
//     "groupParametersDictionary": { "<group id>": { "fullScanMethod": "...", "msnTemplateMethod": "..." } },
//     "injections": [ { "name": "...", "sampleType": "Blank", "groupId": "<group id>",
//                       "vialPosition": "A1", "injectionVolume": 5.0 } ] }
// Schema 1 (no "schemaVersion", or "1") had one group only: its "fullScanMethod" and
// "msnTemplateMethod" stood at the top and the injections had no "groupId". Reading upgrades it:
// those methods become the group "Ungrouped", which the injections without a "groupId" join.
using System;
using System.IO;
using System.Linq;
using Brimerel.Xcalibur.Common.Models.Experiment;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers
{
    /// <summary>
    /// Reads, writes and upgrades AcquireX experiments (.xsld): every experiment read is brought to
    /// the latest schema.
    /// </summary>
    public class XsldHelper
    {
        private const int LatestSchemaVersion = 2;
        private const string SchemaVersionName = "schemaVersion";

        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy { ProcessDictionaryKeys = false } }
        });

        private readonly ILogger _logger;

        /// <summary>
        /// Creates the helper.
        /// </summary>
        public XsldHelper(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// The experiment in the given experiment text, upgraded to the latest schema.
        /// </summary>
        /// <exception cref="InvalidDataException">The text is of a schema newer than the latest.</exception>
        public AcquireXExperiment DeserializeLatestSchemaString(string experimentText)
        {
            var json = JObject.Parse(experimentText);
            var versionToken = Property(json, SchemaVersionName);
            var version = versionToken == null ? 1 : versionToken.Value<int>();
            if (version > LatestSchemaVersion)
            {
                throw new InvalidDataException($"Experiment schema {version} is newer than {LatestSchemaVersion}.");
            }

            if (version < 2)
            {
                var groups = Property(json, "groupParametersDictionary") as JObject;
                if (groups == null)
                {
                    groups = new JObject();
                    json["groupParametersDictionary"] = groups;
                }

                if (Property(json, "fullScanMethod") != null || Property(json, "msnTemplateMethod") != null)
                {
                    groups[ConstantStrings.Ungrouped] = new JObject
                    {
                        ["fullScanMethod"] = Property(json, "fullScanMethod"),
                        ["msnTemplateMethod"] = Property(json, "msnTemplateMethod")
                    };
                }

                foreach (var injection in (Property(json, "injections") as JArray ?? new JArray()).OfType<JObject>())
                {
                    if (Property(injection, "groupId") == null)
                    {
                        injection["groupId"] = ConstantStrings.Ungrouped;
                    }
                }

                _logger?.LogInformation("Experiment upgraded from schema {0} to {1}", version, LatestSchemaVersion);
            }

            return json.ToObject<AcquireXExperiment>(Serializer);
        }

        /// <summary>
        /// The experiment in the given file, upgraded to the latest schema.
        /// </summary>
        public AcquireXExperiment OpenFileToLatestSchema(string fileName)
        {
            return DeserializeLatestSchemaString(File.ReadAllText(fileName));
        }

        /// <summary>
        /// The experiment as experiment text (latest schema).
        /// </summary>
        public string Serialize(AcquireXExperiment experiment)
        {
            var json = JObject.FromObject(experiment, Serializer);
            json.AddFirst(new JProperty(SchemaVersionName, GetLatestExperimentSchemaVersion()));
            return json.ToString(Formatting.Indented);
        }

        /// <summary>
        /// Writes the experiment to the file in the latest schema.
        /// </summary>
        /// <exception cref="IOException">The file exists and <paramref name="overwrite"/> is false.</exception>
        public void Persist(AcquireXExperiment experiment, string fileName, bool overwrite)
        {
            if (!overwrite && File.Exists(fileName))
            {
                throw new IOException($"{fileName} exists.");
            }

            File.WriteAllText(fileName, Serialize(experiment));
        }

        /// <summary>
        /// The version of the latest experiment schema.
        /// </summary>
        public string GetLatestExperimentSchemaVersion()
        {
            return LatestSchemaVersion.ToString();
        }

        /// <summary>
        /// The value of the property, its name matched in any case; null when there is none.
        /// </summary>
        private static JToken Property(JObject json, string name)
        {
            return json.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
