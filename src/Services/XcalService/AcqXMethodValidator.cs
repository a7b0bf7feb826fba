/*
 * Checks an instrument method for the settings AcquireX needs by taking one device's method text
 * and scanning it line by line for marker strings. Every public check first calls
 * ReadMethodFileAndDoPreliminaryCheck, which opens the file, picks the named device and splits its
 * text into lines. IsMethodValid drives a set of flags: the global option must be true before the
 * first experiment line, and each mass-list header must be followed by an AcquireX filter label
 * and a column line with a start-time column. Fragment injection also needs a qualifying scan
 * event. The other two checks read only the global option or the first experiment's time range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.UXLibrary.Common.Logging;

namespace BrimerelFisher.Xcalibur.HomePage.Services.XcalService
{
    public static class AcqXMethodValidator
    {
        /// <summary>
        /// This text is matched case-sensitively. The rest of the same line sets the flag by
        /// containing "true" in any case.
        /// </summary>
        private const string GlobalAcquireXOption = "Xcalibur AcquireX enabled for method modifications";

        /// <summary>
        /// needInclusion and needExclusion make the matching mass list mandatory. When one is
        /// false, that list's check starts as passed, but a list found with the AcquireX filter
        /// label still fails if its column line lacks the start-time column.
        /// </summary>
        public static bool IsMethodValid(string methodFilePath, bool needInclusion, bool needExclusion, bool isFragmentInjection, string supportedDevice, ILogger logger = null)
        {
            var globalAcquireXOption = false;
            var foundTargetInclusionHeader = false;
            var foundTargetExclusionHeader = false;
            var foundDataDependentHeader = false;
            var exclusionChecked = false;
            // These pass flags start true when the list is not required. For a required list they
            // become true only when its column line holds "t start (min)|".
            var inclMapTime = !needInclusion;
            var exclMapTime = !needExclusion;
            var foundScanEvent = false;
            var foundValidScanEvent = false;
            var foundInclusion = false;
            var foundExclusion = false;
            // Used only under fragment injection: holds the lines after each "Scan Event" line,
            // grouped per event, once the exclusion columns have been checked.
            var scanEvents = new List<List<string>>();
            var scanEvent = new List<string>();
            logger?.LogInformation("Started IsMethodValid");
            try
            {
                if (!ReadMethodFileAndDoPreliminaryCheck(methodFilePath, supportedDevice, logger, out var methodLines))
                {
                    logger?.LogInformation("Preliminary Check Failed");
                    return false;
                }

                var lineCounter = 0;
                foreach (var methodLine in methodLines)
                {
                    // If the global option is found without "true", the method returns false at
                    // once. If it is found with "true", scanning continues.
                    if (methodLine.Contains(GlobalAcquireXOption))
                    {
                        globalAcquireXOption = methodLine.ToLower().Contains("true");
                        if (!globalAcquireXOption)
                        {
                            logger?.LogInformation("Global Flag is not on");
                            return globalAcquireXOption;
                        }
                    }

                    // A line containing "experiment" in any case, reached before the global option
                    // is true, stops the scan. For example, with neither list required and no scan
                    // events collected, the method then returns true.
                    if (methodLine.ToLower().Contains("experiment") && !globalAcquireXOption)
                    {
                        break;
                    }

                    // An inclusion header counts only before the first scan event. The line right
                    // after it is handled by the next block.
                    if (methodLine.IndexOf("TargetedInclusionMassList", StringComparison.OrdinalIgnoreCase) >= 0 && !foundScanEvent)
                    {
                        System.Diagnostics.Trace.WriteLine("incl at = " + lineCounter.ToString());
                        foundTargetInclusionHeader = true;
                        continue;
                    }

                    // Looks at exactly one line, the one after the inclusion header. It must hold
                    // the AcquireX filter label; otherwise a required inclusion list ends the scan
                    // with inclMapTime still false.
                    if (foundTargetInclusionHeader)
                    {
                        if (isFragmentInjection && !foundScanEvent)
                        {
                            foundDataDependentHeader = true;
                        }

                        if (methodLine.IndexOf("Filter Label = Xcalibur AcquireX", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            foundInclusion = true;
                        }
                        else if (needInclusion)
                        {
                            break;
                        }

                        foundTargetInclusionHeader = false;
                        continue;
                    }

                    // Runs on the line after the filter line. If that line is the data-dependent
                    // setting it must say true, or the whole method fails. Any other line just
                    // turns the check off and falls through.
                    if (foundDataDependentHeader)
                    {
                        if (methodLine.IndexOf("Do Data dependent if no targets are found", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            if (!methodLine.ToLower().Contains("true"))
                            {
                                return false;
                            }
                        }
                        foundDataDependentHeader = false;
                    }

                    // The column line of an accepted inclusion list sets inclMapTime. For example,
                    // a line with "CompoundName|" but no "t start (min)|" stops the scan, and the
                    // method returns false.
                    if (foundInclusion && methodLine.IndexOf("CompoundName|", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        inclMapTime = methodLine.IndexOf("t start (min)|", StringComparison.OrdinalIgnoreCase) >= 0;
                        if (!inclMapTime)
                        {
                            break;
                        }

                        foundInclusion = false; //We finished check inclusion
                    }

                    else if (methodLine.IndexOf("TargetedExclusionMassList", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // Unlike the inclusion header, the exclusion header is still recognised
                        // after scan events start. The header line itself sets only this flag.
                        System.Diagnostics.Trace.WriteLine("excl at = " + lineCounter.ToString());
                        foundTargetExclusionHeader = true;
                    }
                    else
                    {
                        // Same one-line test as for inclusion: the line after the exclusion header
                        // must carry the AcquireX filter label, or a required exclusion list ends
                        // the scan with exclMapTime false.
                        if (foundTargetExclusionHeader)
                        {
                            if (methodLine.IndexOf("Filter Label = Xcalibur AcquireX", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                foundExclusion = true;
                            }
                            else if (needExclusion)
                            {
                                break;
                            }

                            foundTargetExclusionHeader = false;
                        }

                        // Under fragment injection, a missing start-time column does not stop the
                        // scan, because exclMapTime is still part of the final result. Setting
                        // exclusionChecked is what allows scan-event collection to begin.
                        if (foundExclusion && methodLine.IndexOf("CompoundName|", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            exclMapTime = methodLine.IndexOf("t start (min)|", StringComparison.OrdinalIgnoreCase) >= 0;
                            if (isFragmentInjection)
                            {
                                exclusionChecked = true;
                            }
                            else if (!exclMapTime)
                            {
                                break;
                            }

                            foundExclusion = false; //We finished check exclusion
                        }
                        else
                        {
                            // Each "Scan Event" line closes the current group if it is non-empty
                            // and opens a new one. The lines that follow go into the open group
                            // and skip every other check.
                            if (isFragmentInjection)
                            {
                                if (methodLine.IndexOf("Scan Event", StringComparison.OrdinalIgnoreCase) >= 0 && exclusionChecked)
                                {
                                    foundScanEvent = true;
                                    if (scanEvent.Count > 0)
                                    {
                                        scanEvents.Add(scanEvent);
                                    }

                                    scanEvent = new List<string>();
                                    continue;
                                }

                                if (foundScanEvent && methodLine.IndexOf("Scan Event", StringComparison.OrdinalIgnoreCase) < 0)
                                {
                                    scanEvent.Add(methodLine);
                                    continue;
                                }
                            }

                            lineCounter++;
                        }
                    }
                }

                // The last group is never closed by a following "Scan Event" line, so it is added
                // here before the groups are checked.
                if (isFragmentInjection && foundScanEvent)
                {
                    if (scanEvent.Count > 0)
                    {
                        scanEvents.Add(scanEvent);
                    }
                    foreach (var events in scanEvents)
                    {
                        // A group that names an inclusion list qualifies only when one of its
                        // data-dependent setting lines contains true. If none does, the group is
                        // skipped without the ddMSnScan test.
                        if (events.Any(l => l.IndexOf("TargetedInclusionMassList", StringComparison.OrdinalIgnoreCase) >= 0))
                        {
                            var dataDependentLines = events.FindAll(l => l.IndexOf("Do Data dependent if no targets are found", StringComparison.OrdinalIgnoreCase) >= 0);
                            if (dataDependentLines.Count <= 0)
                                continue;

                            if (!dataDependentLines.Any(line => line.ToLower().Contains("true")))
                                continue;

                            foundValidScanEvent = true;

                            break;
                        }

                        if (events.Any(l => l.IndexOf("Scan ddMSnScan", StringComparison.OrdinalIgnoreCase) >= 0))
                        {
                            foundValidScanEvent = true;
                            break;
                        }
                    }

                    // Fragment injection with collected scan events also needs one qualifying
                    // group. Without any scan event, the general result below applies.
                    return inclMapTime && exclMapTime && foundValidScanEvent;
                }
            }
            catch (Exception ex)
            {
                logger?.LogError($"IsMethodValid: {ex.Message}");
                Console.WriteLine(ex);
                return false;
            }

            logger?.LogInformation($"pass inclusion: {inclMapTime}, pass exclusion: {exclMapTime}");
            return inclMapTime && exclMapTime;
        }

        /// <summary>
        /// Reads only the global option, stopping at the first line that contains it or contains
        /// "experiment" in any case. An option written after the first experiment therefore reads
        /// as off.
        /// </summary>
        public static bool IsGlobalAutoMsEnabled(string methodFilePath, string supportedDevice, ILogger logger = null)
        {
            var globalAcquireXOption = false;
            try
            {
                methodFilePath = Path.GetFullPath(methodFilePath);
                if (!ReadMethodFileAndDoPreliminaryCheck(methodFilePath, supportedDevice, logger, out var methodLines))
                {
                    return false;
                }

                foreach (var methodLine in methodLines)
                {
                    if (methodLine.Contains(GlobalAcquireXOption))
                    {
                        globalAcquireXOption = methodLine.ToLower().Contains("true");
                        break;
                    }

                    // Global AcquireX Option should be before the first experiment
                    if (methodLine.ToLower().Contains("experiment"))
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger?.LogError($"IsGlobalAutoMsEnabled: {ex.Message}");
                Console.WriteLine(ex);
                return false;
            }

            logger?.LogInformation($"IsGlobalAutoMsEnabled: {globalAcquireXOption}");
            return globalAcquireXOption;
        }

        /// <summary>
        /// Once "Experiment 1" has appeared, finds the first Start Time line and then the next End
        /// Time line. The value is accepted when both times parse and it is at most End Time times
        /// 120; for example, End Time 10 allows values up to 1200. Unlike the other checks,
        /// exceptions are logged and rethrown.
        /// </summary>
        public static bool IsExclusionWindowValid(double value, string methodFilePath, string supportedDevice, ILogger logger = null)
        {
            try
            {
                if (!ReadMethodFileAndDoPreliminaryCheck(methodFilePath, supportedDevice, logger, out var methodLines))
                {
                    logger?.LogInformation("ReadMethodFileAndDoPreliminaryCheck returns false");
                    return false;
                }

                var firstExperiment = false;
                var foundStartTime = false;
                var startTime = string.Empty;
                foreach (var methodLine in methodLines)
                {
                    if (methodLine.Contains("Experiment 1"))
                    {
                        firstExperiment = true;
                    }
                    if (firstExperiment)
                    {
                        if(methodLine.Contains("Start Time (min) = "))
                        {
                            // Only a line with exactly one '=' yields a start time. The text after
                            // it stays unparsed until the end time is read.
                            var lineSplit = methodLine.Split('=');
                            if (lineSplit.Length == 2)
                            {
                                foundStartTime = true;
                                startTime = lineSplit[1];
                            }
                        }
                    }

                    if (foundStartTime)
                    {
                        // The first End Time line after the start time decides the result. If the
                        // check fails, the scan breaks and the method returns false without
                        // looking further.
                        if (methodLine.Contains("End Time (min) ="))
                        {
                            var lineSplit = methodLine.Split('=');
                            if (lineSplit.Length != 2)
                                break;

                            var success = double.TryParse(lineSplit[1], out var endTime);
                            // The non-short-circuit & runs both parses, so an unparsable start
                            // time fails the check even when the end time is fine.
                            success = double.TryParse(startTime, out _) & success;
                            if (success && value <= endTime * 120)
                            {
                                logger?.LogInformation("Successfully validated Exclusion Window");
                                return true;
                            }
                            else
                                break;
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                logger?.LogError($"IsExclusionWindowValid Exception: {ex.Message}");
                Console.WriteLine(ex);
                throw;
            }

            logger?.LogInformation("IsExclusionWindowValid returns false");
            return false;
        }

        /// <summary>
        /// Shared first step of every check. It resolves the full path and opens the file through
        /// InstrumentMethodReaderFactory. It returns false when the file fails to open, reports an
        /// error, has no devices, or has no non-empty method text for supportedDevice, matched by
        /// exact key.
        /// </summary>
        private static bool ReadMethodFileAndDoPreliminaryCheck(string methodFilePath, string supportedDevice, ILogger logger, out string[] methodLines)
        {
            methodLines = null;
            var device = supportedDevice;
            methodFilePath = Path.GetFullPath(methodFilePath);
            var methodAccessFile = InstrumentMethodReaderFactory.ReadFile(methodFilePath);
            if (!methodAccessFile.IsOpen || methodAccessFile.IsError)
            {
                logger?.LogInformation("Method File cannot be opened or has error during open");
                return false;
            }

            if (methodAccessFile.Devices.Count <= 0)
            {
                logger?.LogInformation("Device Count <= 0");
                return false;
            }

            string methodContents = null;
            if (methodAccessFile.Devices.Keys.Contains(device))
            {
                methodContents = methodAccessFile.Devices.FirstOrDefault(x => x.Key == device).Value.MethodText;
            }

            if (string.IsNullOrEmpty(methodContents))
            {
                logger?.LogInformation("Method Text is null or empty");
                return false;
            }

            // Lines are split only on CRLF, so text with bare LF endings stays a single line and
            // each marker search sees it whole.
            methodLines = methodContents.Split(new[] { "\r\n" }, StringSplitOptions.None);
            if (methodLines.Length == 0)
            {
                logger?.LogInformation("No Method Line");
                return false;
            }

            logger?.LogInformation("ReadMethodFileAndDoPreliminaryCheck returns true");
            return true;
        }
    }
}
