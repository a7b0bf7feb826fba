// Stand-in for the AcquireX experiment export service (not available here); see README.md. A small
// working replacement on a CSV file of its own: three tables, each with its header row, separated
// by an empty line (fields holding a comma, a quote or a line break are quoted, quotes doubled):
//   Experiment Name,Experiment Type,Storage Folder,Tray Name,New Algorithm
//   <name>,<type>,<folder>,<tray>,<True|False>
//
//   Group,Full Scan Method,MSn Template Method
//   <group id>,<method>,<method>            (one row per group)
//
//   Injection Name,Sample Type,Group,Vial Position,Injection Volume
//   <name>,<sample type>,<group id>,<vial>,<volume> (one row per injection; the volume in invariant culture)
using Brimerel.Xcalibur.Common.Models.Experiment;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BrimerelFisher.Xcalibur.AcquireX.Contracts;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    /// <summary>
    /// Gives the exporter and importer of AcquireX experiments for a file format.
    /// </summary>
    [Export(typeof(IExportImportFactory))]
    public class ExportImportFactory : IExportImportFactory
    {
        /// <inheritdoc />
        public IAcquireXExportManager GetAcquireXExportManager(ExportFormat format)
        {
            switch (format)
            {
                case ExportFormat.Excel:
                    return new CsvExportManager();
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, "No exporter for this format.");
            }
        }

        /// <summary>
        /// Exports experiments to CSV files and imports them back.
        /// </summary>
        private sealed class CsvExportManager : IAcquireXExportManager
        {
            private static readonly string[] ExperimentHeader = { "Experiment Name", "Experiment Type", "Storage Folder", "Tray Name", "New Algorithm" };
            private static readonly string[] GroupHeader = { "Group", "Full Scan Method", "MSn Template Method" };
            private static readonly string[] InjectionHeader = { "Injection Name", "Sample Type", "Group", "Vial Position", "Injection Volume" };

            public string ExportExperiment(string fileName, AcquireXExperiment experiment)
            {
                try
                {
                    var rows = new List<string[]>
                    {
                        ExperimentHeader,
                        new[]
                        {
                            experiment.ExperimentName, experiment.ExperimentType.ToString(), experiment.StorageFolder,
                            experiment.SelectedTrayName, experiment.SelectPycoTemplate.ToString()
                        },
                        null,
                        GroupHeader
                    };
                    rows.AddRange(experiment.GroupParametersDictionary.Select(g => new[] { g.Key, g.Value.FullScanMethod, g.Value.MsnTemplateMethod }));
                    rows.Add(null);
                    rows.Add(InjectionHeader);
                    rows.AddRange(experiment.Injections.Select(i => new[]
                    {
                        i.Name, i.SampleType, i.GroupId, i.VialPosition, i.InjectionVolume.ToString(CultureInfo.InvariantCulture)
                    }));
                    File.WriteAllLines(fileName, rows.Select(row => row == null ? string.Empty : string.Join(",", row.Select(Quote))));
                    return "ExportSuccess";
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }

            public AcquireXExperiment ImportExperiment(AcquireXExperimentType experimentType, string fileName, out string message)
            {
                message = string.Empty;
                try
                {
                    var tables = Parse(File.ReadAllText(fileName));
                    if (tables.Count != 3 || !tables[0][0].SequenceEqual(ExperimentHeader) || tables[0].Count != 2
                        || !tables[1][0].SequenceEqual(GroupHeader) || !tables[2][0].SequenceEqual(InjectionHeader))
                    {
                        message = $"{fileName} is not an AcquireX experiment export.";
                        return null;
                    }

                    var values = tables[0][1];
                    if (!Enum.TryParse(values[1], out AcquireXExperimentType fileType) || fileType != experimentType)
                    {
                        message = $"{fileName} holds a {values[1]} experiment, not a {experimentType} experiment.";
                        return null;
                    }

                    return new AcquireXExperiment
                    {
                        ExperimentName = values[0],
                        ExperimentType = fileType,
                        StorageFolder = values[2],
                        SelectedTrayName = values[3],
                        SelectPycoTemplate = bool.Parse(values[4]),
                        GroupParametersDictionary = tables[1].Skip(1).ToDictionary(g => g[0],
                            g => new AcquireXGroupParameters { FullScanMethod = g[1], MsnTemplateMethod = g[2] }, StringComparer.OrdinalIgnoreCase),
                        Injections = tables[2].Skip(1).Select(i => new AcquireXInjection
                        {
                            Name = i[0],
                            SampleType = i[1],
                            GroupId = i[2],
                            VialPosition = i[3],
                            InjectionVolume = double.Parse(i[4], CultureInfo.InvariantCulture)
                        }).ToList()
                    };
                }
                catch (Exception e) when (e is IOException || e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    message = e.Message;
                    return null;
                }
            }

            private static string Quote(string field)
            {
                field = field ?? string.Empty;
                return field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? field : "\"" + field.Replace("\"", "\"\"") + "\"";
            }

            /// <summary>
            /// The field's value; null for an empty field.
            /// </summary>
            private static string Field(string text) => text.Length == 0 ? null : text;

            /// <summary>
            /// The tables of the CSV text: the rows between empty lines, each row its fields.
            /// </summary>
            private static List<List<string[]>> Parse(string text)
            {
                var tables = new List<List<string[]>>();
                var table = new List<string[]>();
                var row = new List<string>();
                var field = new StringBuilder();
                var quoted = false;
                for (var i = 0; i <= text.Length; i++)
                {
                    var c = i < text.Length ? text[i] : '\n';
                    if (quoted)
                    {
                        if (c != '"')
                        {
                            field.Append(c);
                        }
                        else if (i + 1 < text.Length && text[i + 1] == '"')
                        {
                            field.Append(c);
                            i++;
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else if (c == '"')
                    {
                        quoted = true;
                    }
                    else if (c == ',')
                    {
                        row.Add(Field(field.ToString()));
                        field.Clear();
                    }
                    else if (c == '\n')
                    {
                        row.Add(Field(field.ToString().TrimEnd('\r')));
                        field.Clear();
                        if (row.Count == 1 && row[0] == null)
                        {
                            if (table.Count > 0)
                            {
                                tables.Add(table);
                            }

                            table = new List<string[]>();
                        }
                        else
                        {
                            table.Add(row.ToArray());
                        }

                        row = new List<string>();
                    }
                    else
                    {
                        field.Append(c);
                    }
                }

                if (table.Count > 0)
                {
                    tables.Add(table);
                }

                return tables;
            }
        }
    }
}
