/*
 * Pins down the trace combination tables that the display options use: which other channels of a
 * device can go on a second plot, and which operators, traces and range boxes each fixed plot type
 * offers. Each test builds a fresh TraceCombinationDefinitions and reads its lists as tuples, in
 * which Item1 is the trace type and Item2 its label.
 */
using System.Linq;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions;
using Xunit;

namespace HomePage.Tests.Foundation
{
    public class DisplayOptionTests
    {
        [Fact]
        public void ChannelBlocksHoldEightTracesInOrder()
        {
            var definitions = new TraceCombinationDefinitions();

            // With eight channels and channel A already chosen, the list offers the other seven
            // channels, B to H, in order, and leaves out the chosen one.
            var uv = definitions.GetChannelListForSecondPlotType(Device.UV, 8, ChromTraceType.ChannelA);
            Assert.Equal(new[] { "Channel B", "Channel C", "Channel D", "Channel E", "Channel F", "Channel G", "Channel H" }, uv.Select(t => t.Item2).ToArray());
            // The count limits the list: with three analog channels and the second one chosen, the
            // first and third remain.
            Assert.Equal(new[] { ChromTraceType.A2DChannel1, ChromTraceType.A2DChannel3 },
                definitions.GetChannelListForSecondPlotType(Device.Analog, 3, ChromTraceType.A2DChannel2).Select(t => t.Item1).ToArray());
            Assert.Equal(ChromTraceType.Analog2, definitions.GetChannelListForSecondPlotType(Device.MSAnalog, 2, ChromTraceType.Analog1).Single().Item1);
            // A single channel leaves nothing to combine, so the list holds only the EndAllTraces
            // marker, while for MS the method returns null instead of a list.
            Assert.Equal(ChromTraceType.EndAllTraces, definitions.GetChannelListForSecondPlotType(Device.UV, 1, ChromTraceType.ChannelA).Single().Item1);
            Assert.Null(definitions.GetChannelListForSecondPlotType(Device.MS, 2, ChromTraceType.TIC));
        }

        [Fact]
        public void FixedPlotTypesOfferTheirOperatorsTracesAndRangeBoxes()
        {
            var definitions = new TraceCombinationDefinitions();

            // The TIC setting tuple carries its operators in Item3, its second trace types in
            // Item4 and its range box flags in Item5.
            var tic = definitions.MassSpecPlotTypeSettings.Single(s => s.Item1 == ChromTraceType.TIC);
            Assert.Equal(new[] { TraceOperator.Undefined, TraceOperator.Minus }, tic.Item3.Operators.Select(o => o.Item1).ToArray());
            Assert.Equal(new[] { ChromTraceType.MassRange, ChromTraceType.BasePeak }, tic.Item4.TraceTypes.Select(t => t.Item1).ToArray());
            Assert.False(tic.Item5.UseFirstRangeBox);
            Assert.True(tic.Item5.UseSecondRangeBox);

            Assert.Equal(new[] { ChromTraceType.WavelengthRange, ChromTraceType.TotalAbsorbance, ChromTraceType.SpectrumMax },
                definitions.PdaPlotTypeSettings.Select(s => s.Item1).ToArray());

            // For a UV device with one channel, the first plot offers only the EndAllTraces
            // marker.
            var unknown = definitions.CalculateNumChannelsToUseInFirstPlotType(System.Tuple.Create(Device.UV, "UV", 1));
            Assert.Equal(ChromTraceType.EndAllTraces, unknown.Single().Item1);
        }
    }
}
