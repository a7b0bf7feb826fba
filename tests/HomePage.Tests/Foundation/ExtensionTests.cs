/*
 * Covers the HomePage extension methods that convert between queue, registry, settings and display
 * forms. These are row data looked up by sample id, bracket modes and their registry integers, and
 * localized labels for trace types, operators, devices and smoothing. They also include last-used
 * experiment settings and error text taken from web client exceptions. Each test builds plain
 * model objects in memory and compares the converted values. The label checks rely on the
 * localized strings holding their English texts.
 */
using System;
using System.Collections.Generic;
using Brimerel.Xcalibur.Common.Models.Exceptions;
using Brimerel.Xcalibur.Common.Models.SequenceData.Models;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Extensions;
using BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using Xunit;

namespace HomePage.Tests.Foundation
{
    public class ExtensionTests
    {
        [Fact]
        public void RowDataExtraComesFromTheMatchingSampleOrFallsBeforeTheStartRow()
        {
            var wanted = Guid.NewGuid();
            // The start row is 5 and the two samples sit at display rows 7 and 8, with the second
            // one marked as the shutdown method.
            var info = new AcquisitionSequenceInfo
            {
                OtherSequenceData = new OtherSequenceData { StartSequenceRowNumber = 5 },
                AcquisitionSamples = new List<SampleInformationModel>
                {
                    new SampleInformationModel { Id = wanted, DisplayRowNumber = 7, IsStartUpMethod = true },
                    new SampleInformationModel { Id = Guid.NewGuid(), DisplayRowNumber = 8, IsShutDownMethod = true }
                }
            };

            var found = info.ToRowDataExtra(wanted);
            Assert.Equal(7, found.RowNumber);
            Assert.True(found.IsStartupMethod);
            Assert.False(found.IsShutdownMethod);

            // An id that matches no sample falls back to the row before the start row, 5 - 1 = 4,
            // and the result is flagged as a shutdown method.
            var missing = info.ToRowDataExtra(Guid.NewGuid());
            Assert.Equal(4, missing.RowNumber);
            Assert.True(missing.IsShutdownMethod);
            // A null sequence gives row 0 instead of throwing.
            Assert.Equal(0, ((AcquisitionSequenceInfo)null).ToRowNumber(wanted));
        }

        [Fact]
        public void BracketModesMapBothWays()
        {
            Assert.Equal(BracketType.None, 0.ToBracketType());
            Assert.Equal(BracketType.Open, 1.ToBracketType());
            Assert.Equal(BracketType.NonOverlapped, 2.ToBracketType());
            Assert.Equal(BracketType.Overlapped, 3.ToBracketType());
            // An integer past the known modes, 9 here, maps to Open.
            Assert.Equal(BracketType.Open, 9.ToBracketType());
            // Each enum value survives the trip to its registry integer and back, so the two
            // mappings must change together.
            foreach (BracketType type in Enum.GetValues(typeof(BracketType)))
            {
                Assert.Equal(type, type.ToBracketTypeRegistryValue().ToBracketType());
            }
        }

        [Fact]
        public void DisplayLabelsComeFromTheLocalizedStrings()
        {
            Assert.Equal("Channel C", ChromTraceType.ChannelC.ToDisplayString());
            Assert.Equal("Channel C", TraceType.ChannelC.ToDisplayString());
            // The EndAllTraces marker and TraceOperator.None have empty labels, so they show as
            // blank entries.
            Assert.Equal(string.Empty, ChromTraceType.EndAllTraces.ToDisplayString());
            Assert.Equal("-", TraceOperator.Minus.ToDisplayString());
            Assert.Equal(string.Empty, TraceOperator.None.ToDisplayString());
            Assert.Equal("MS", Device.MS.ToDisplayName(3));
            // For channel 1 the UV name keeps a trailing space, MS drops its number, and Analog
            // and Other append theirs.
            Assert.Equal("UV ", Device.UV.ToDisplayName(1));
            Assert.Equal("Analog 2", Device.Analog.ToDisplayName(2));
            Assert.Equal("Acquisition Metrics 2", Device.Other.ToDisplayName(2, true));
            Assert.Equal("Moving Mean", SmoothMethodType.MovingMean.ToDisplayName());
        }

        [Fact]
        public void LastSettingsRoundTripRebuildsTheDeviceList()
        {
            // RegistryDevices is a flat list of name and state pairs, Pump On and then MS Standby,
            // which the round trip turns into the ConfiguredDeviceList dictionary.
            var settings = new ExperimentSettingsModel
            {
                RegistryDevices = new[] { "Pump", "On", "MS", "Standby" },
                SelectedStartInstrumentName = "MS",
                SystemPowerScheme = (int)SystemOption.Off,
                StartWhenReady = true,
                Priority = true
            };

            var back = settings.ToExperimentLastSettingsModel().ToExperimentSettingsModel();

            // The power scheme is an int on the settings model and a SystemOption on the
            // last-settings model.
            Assert.Equal(SystemOption.Off, settings.ToExperimentLastSettingsModel().SystemPowerScheme);
            Assert.Equal("MS", back.SelectedStartInstrumentName);
            Assert.Equal((int)SystemOption.Off, back.SystemPowerScheme);
            Assert.True(back.StartWhenReady && back.Priority);
            Assert.Equal("On", back.ConfiguredDeviceList["Pump"]);
            Assert.Equal("Standby", back.ConfiguredDeviceList["MS"]);
        }

        [Fact]
        public void WebClientErrorsPreferTheResponseMessage()
        {
            var withMessage = new XcsWebClientException("Bad request", "{\"message\":\"Vial 3 is empty\"}");
            var unparsable = new XcsWebClientException("Server error", "<html/>", new InvalidOperationException("inner"));
            // Flattening reads each inner exception in turn. For the first, its JSON message
            // replaces its own text. For the second, the HTML body cannot be parsed, so its own
            // message and its inner exception's message are used. Each line ends with a newline.
            var flattened = new AggregateException(withMessage, unparsable).FlattenWebClientException();

            Assert.Equal(string.Join(Environment.NewLine, "Vial 3 is empty", "Server error", "inner", string.Empty), flattened);
            // GetResponseContent gives the exception message and then the parsed message, each
            // ended by a newline, and a body that cannot be parsed leaves the second line empty.
            Assert.Equal("Bad request" + Environment.NewLine + "Vial 3 is empty" + Environment.NewLine, withMessage.GetResponseContent());
            Assert.Equal("Server error" + Environment.NewLine + Environment.NewLine, unparsable.GetResponseContent());
        }
    }
}
