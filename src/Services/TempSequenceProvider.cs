/*
 * Makes a new sequence file that holds only a chosen run of rows from an existing one, and returns
 * the new file's path. Create opens the writer first, then reads the source and checks it. It then
 * copies the source's header description and info, replaces the samples with the chosen range and
 * saves. A writer error, a reader error or a source with no samples is raised as a plain Exception
 * carrying that message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    [Export(typeof(ITempSequenceProvider))]
    internal class TempSequenceProvider : ITempSequenceProvider
    {
        public string Create(string originalSequenceFileName, string path, int startRowNumber, int endRowNumber)
        {
            // The copy goes in the given folder under a name of its own, so the source file is
            // never overwritten, even when it sits in that folder.
            var tempFileName = CreateTempFileName(originalSequenceFileName, path);
            using (var seqWriter = SequenceFileWriterFactory.CreateSequenceFileWriter(tempFileName, false))
            {
                if (seqWriter.IsError)
                {
                    throw new Exception(seqWriter.FileError.ErrorMessage);
                }

                var seqReader = SequenceFileReaderFactory.ReadFile(originalSequenceFileName);

                // HasSamples runs only when the reader is valid, and both checks write the same
                // errorMessage, so the thrown text comes from whichever check failed.
                if (!IsSequenceReaderValid(seqReader, out var errorMessage)
                    || !HasSamples(seqReader, out errorMessage))
                {
                    throw new Exception(errorMessage);
                }

                seqWriter.FileHeader.FileDescription = seqReader.FileHeader.FileDescription;
                seqWriter.Info = seqReader.Info;
                seqWriter.Samples.Clear();
                // Row numbers are 1-based and inclusive: start 3 and end 5 give GetRange(2, 3),
                // which copies the samples at indexes 2, 3 and 4; a range that reaches past the
                // end of the list makes GetRange throw.
                seqWriter.Samples.AddRange(seqReader.Samples.GetRange(startRowNumber - 1, endRowNumber - startRowNumber + 1));
                seqWriter.Save();
                tempFileName = seqWriter.FileName;
            }

            return tempFileName;
        }

        private static string CreateTempFileName(string originalSequenceFileName, string path)
        {
            var fileName = Path.GetFileName(originalSequenceFileName);
            // A source named "Run.sld" gives "Run_", then the GUID as 32 hex digits with no
            // hyphens, then ".sld", inside path; a null source name gives an empty string.
            return fileName == null ? string.Empty
                : Path.Combine(path, $"{Path.GetFileNameWithoutExtension(fileName)}_{Guid.NewGuid():N}{Path.GetExtension(fileName)}");
        }

        private static bool HasSamples(ISequenceFileAccess seqReader, out string errorMessage)
        {
            List<SampleInformation> samples = seqReader.Samples;

            if (samples == null || samples.Count == 0)
            {
                errorMessage = "There is no sample in this sequence.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private static bool IsSequenceReaderValid(ISequenceFileAccess seqReader, out string errorMessage)
        {
            errorMessage = !seqReader.IsOpen || seqReader.IsError ? seqReader.FileError.ErrorMessage : string.Empty;
            return string.IsNullOrWhiteSpace(errorMessage);
        }
    }
}
