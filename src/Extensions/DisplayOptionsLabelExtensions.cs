/*
 * Turns enumeration values for chromatogram trace types, trace operators, acquisition devices and
 * smoothing methods into the labels shown in the home page display options, mostly taken from
 * DisplayOptionsStrings. Each method is a standalone switch over one enum. There is no shared
 * state and no required call order. Any value without its own case comes back as an empty string,
 * so an unknown or newly added member shows a blank label and does not throw. Device names may
 * also carry an instance number so that several devices of one kind can be told apart.
 */
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.HomePage.Constants;
using BrimerelFisher.Xcalibur.HomePage.Models.DisplayOptions;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.HomePage.Extensions
{
    /// <summary>
    /// Static holder for the extension methods, so callers write value.ToDisplayString() or
    /// value.ToDisplayName() on the enum itself. Being internal, it is only usable inside this
    /// assembly.
    /// </summary>
    internal static class DisplayOptionsLabelExtensions
    {
        /// <summary>
        /// Chooses the label by matching the ChromTraceType member to the DisplayOptionsStrings
        /// entry of the same name. The two metrics members are the exception and map to the spray
        /// current strings. Mass spectrometry, absorbance, A2D channel, analog and lettered channel
        /// traces each get their own entry.
        /// </summary>
        public static string ToDisplayString(this ChromTraceType value, string metricType = "")
        {
            switch (value)
            {
                case ChromTraceType.MassRange:
                    return DisplayOptionsStrings.MassRange;
                case ChromTraceType.TIC:
                    return DisplayOptionsStrings.TIC;
                case ChromTraceType.BasePeak:
                    return DisplayOptionsStrings.BasePeak;
                case ChromTraceType.Fragment:
                    return DisplayOptionsStrings.Fragment;
                case ChromTraceType.WavelengthRange:
                    return DisplayOptionsStrings.WavelengthRange;
                case ChromTraceType.TotalAbsorbance:
                    return DisplayOptionsStrings.TotalAbsorbance;
                case ChromTraceType.SpectrumMax:
                    return DisplayOptionsStrings.SpectrumMax;
                case ChromTraceType.A2DChannel1:
                    return DisplayOptionsStrings.A2DChannel1;
                case ChromTraceType.A2DChannel2:
                    return DisplayOptionsStrings.A2DChannel2;
                case ChromTraceType.A2DChannel3:
                    return DisplayOptionsStrings.A2DChannel3;
                case ChromTraceType.A2DChannel4:
                    return DisplayOptionsStrings.A2DChannel4;
                case ChromTraceType.A2DChannel5:
                    return DisplayOptionsStrings.A2DChannel5;
                case ChromTraceType.A2DChannel6:
                    return DisplayOptionsStrings.A2DChannel6;
                case ChromTraceType.A2DChannel7:
                    return DisplayOptionsStrings.A2DChannel7;
                case ChromTraceType.A2DChannel8:
                    return DisplayOptionsStrings.A2DChannel8;
                case ChromTraceType.Analog1:
                    return DisplayOptionsStrings.Analog1;
                case ChromTraceType.Analog2:
                    return DisplayOptionsStrings.Analog2;
                case ChromTraceType.Analog3:
                    return DisplayOptionsStrings.Analog3;
                case ChromTraceType.Analog4:
                    return DisplayOptionsStrings.Analog4;
                case ChromTraceType.Analog5:
                    return DisplayOptionsStrings.Analog5;
                case ChromTraceType.Analog6:
                    return DisplayOptionsStrings.Analog6;
                case ChromTraceType.Analog7:
                    return DisplayOptionsStrings.Analog7;
                case ChromTraceType.Analog8:
                    return DisplayOptionsStrings.Analog8;
                case ChromTraceType.ChannelA:
                    return DisplayOptionsStrings.ChannelA;
                case ChromTraceType.ChannelB:
                    return DisplayOptionsStrings.ChannelB;
                case ChromTraceType.ChannelC:
                    return DisplayOptionsStrings.ChannelC;
                case ChromTraceType.ChannelD:
                    return DisplayOptionsStrings.ChannelD;
                case ChromTraceType.ChannelE:
                    return DisplayOptionsStrings.ChannelE;
                case ChromTraceType.ChannelF:
                    return DisplayOptionsStrings.ChannelF;
                case ChromTraceType.ChannelG:
                    return DisplayOptionsStrings.ChannelG;
                case ChromTraceType.ChannelH:
                    return DisplayOptionsStrings.ChannelH;
                // The WithUnit variant and the plain variant below share one metrics concept but
                // pick different strings, so callers choose which label they want by which member
                // they pass.
                case ChromTraceType.MetricsSprayCurrentWithUnit:
                    return DisplayOptionsStrings.SprayCurrentWithUnit;
                case ChromTraceType.MetricsSprayCurrent:
                    return DisplayOptionsStrings.SprayCurrent;
                // Members with no case here, including any added to ChromTraceType later, produce
                // an empty label rather than an error, so new trace types need a case added to get
                // visible text.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same DisplayOptionsStrings entries as the ChromTraceType overload for every
        /// member they share, so both enums show identical text for the same kind of trace. This
        /// overload has no metrics cases.
        /// </summary>
        public static string ToDisplayString(this TraceType value)
        {
            switch (value)
            {
                case TraceType.MassRange:
                    return DisplayOptionsStrings.MassRange;
                case TraceType.TIC:
                    return DisplayOptionsStrings.TIC;
                case TraceType.BasePeak:
                    return DisplayOptionsStrings.BasePeak;
                case TraceType.Fragment:
                    return DisplayOptionsStrings.Fragment;
                case TraceType.WavelengthRange:
                    return DisplayOptionsStrings.WavelengthRange;
                case TraceType.TotalAbsorbance:
                    return DisplayOptionsStrings.TotalAbsorbance;
                case TraceType.SpectrumMax:
                    return DisplayOptionsStrings.SpectrumMax;
                case TraceType.A2DChannel1:
                    return DisplayOptionsStrings.A2DChannel1;
                case TraceType.A2DChannel2:
                    return DisplayOptionsStrings.A2DChannel2;
                case TraceType.A2DChannel3:
                    return DisplayOptionsStrings.A2DChannel3;
                case TraceType.A2DChannel4:
                    return DisplayOptionsStrings.A2DChannel4;
                case TraceType.A2DChannel5:
                    return DisplayOptionsStrings.A2DChannel5;
                case TraceType.A2DChannel6:
                    return DisplayOptionsStrings.A2DChannel6;
                case TraceType.A2DChannel7:
                    return DisplayOptionsStrings.A2DChannel7;
                case TraceType.A2DChannel8:
                    return DisplayOptionsStrings.A2DChannel8;
                case TraceType.Analog1:
                    return DisplayOptionsStrings.Analog1;
                case TraceType.Analog2:
                    return DisplayOptionsStrings.Analog2;
                case TraceType.Analog3:
                    return DisplayOptionsStrings.Analog3;
                case TraceType.Analog4:
                    return DisplayOptionsStrings.Analog4;
                case TraceType.Analog5:
                    return DisplayOptionsStrings.Analog5;
                case TraceType.Analog6:
                    return DisplayOptionsStrings.Analog6;
                case TraceType.Analog7:
                    return DisplayOptionsStrings.Analog7;
                case TraceType.Analog8:
                    return DisplayOptionsStrings.Analog8;
                case TraceType.ChannelA:
                    return DisplayOptionsStrings.ChannelA;
                case TraceType.ChannelB:
                    return DisplayOptionsStrings.ChannelB;
                case TraceType.ChannelC:
                    return DisplayOptionsStrings.ChannelC;
                case TraceType.ChannelD:
                    return DisplayOptionsStrings.ChannelD;
                case TraceType.ChannelE:
                    return DisplayOptionsStrings.ChannelE;
                case TraceType.ChannelF:
                    return DisplayOptionsStrings.ChannelF;
                case TraceType.ChannelG:
                    return DisplayOptionsStrings.ChannelG;
                case TraceType.ChannelH:
                    return DisplayOptionsStrings.ChannelH;
                // An empty string is the fallback here too, so a caller cannot tell an unmapped
                // TraceType from one that maps to blank text.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Produces the symbol text placed between two traces when they are combined.
        /// </summary>
        public static string ToDisplayString(this TraceOperator value)
        {
            switch (value)
            {
                // None yields an empty string on purpose, so a trace with no second operand gets
                // no operator text. Its result is the same as the default branch.
                case TraceOperator.None:
                    return string.Empty;
                case TraceOperator.Minus:
                    return DisplayOptionsStrings.Minus;
                case TraceOperator.Plus:
                    return DisplayOptionsStrings.Plus;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds a device label from a localized base name plus the device instance number. MS is
        /// the only case that never gets a number. isMetric only matters for Device.Other.
        /// </summary>
        public static string ToDisplayName(this Device value, int deviceNum, bool isMetric = false)
        {
            switch (value)
            {
                case Device.MS:
                    return DisplayOptionsStrings.DeviceMS;
                case Device.Analog:
                    // Worked example: deviceNum 2 gives the DeviceAnalog text, a space and "2".
                    // deviceNum 1 drops the number but keeps the space, so the label ends in a
                    // trailing space. A value such as 0 or -1 is printed as it is, because only 1
                    // is special-cased.
                    return DisplayOptionsStrings.DeviceAnalog + " " + (deviceNum == 1 ? string.Empty : deviceNum.ToString());
                case Device.MSAnalog:
                    return DisplayOptionsStrings.DeviceMsAnalog + " " + (deviceNum == 1 ? string.Empty : deviceNum.ToString());
                case Device.Pda:
                    return DisplayOptionsStrings.DevicePDA + " " + (deviceNum == 1 ? string.Empty : deviceNum.ToString());
                case Device.UV:
                    return DisplayOptionsStrings.DeviceUV + " " + (deviceNum == 1 ? string.Empty : deviceNum.ToString());
                // With isMetric true, the label is built from the literal "Acquisition Metrics "
                // rather than a DisplayOptionsStrings entry, and the number is appended straight
                // after its built-in space. Otherwise it follows the same base-name, space and
                // number pattern as the other numbered devices.
                case Device.Other:
                    return isMetric ? "Acquisition Metrics " + (deviceNum == 1 ? string.Empty : deviceNum.ToString()) :  DisplayOptionsStrings.DeviceOther + " " + (deviceNum == 1 ? string.Empty : deviceNum.ToString());
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Maps each smoothing choice to its label. Unlike TraceOperator.None,
        /// SmoothMethodType.None has its own visible string, because a "no smoothing" option is
        /// still shown to the user.
        /// </summary>
        public static string ToDisplayName(this SmoothMethodType value)
        {
            switch (value)
            {
                case SmoothMethodType.None:
                    return DisplayOptionsStrings.SmoothMethodNone;
                case SmoothMethodType.Gaussian:
                    return DisplayOptionsStrings.SmoothMethodGaussian;
                case SmoothMethodType.MovingMean:
                    return DisplayOptionsStrings.SmoothMethodMovingMean;
                // Smoothing methods without a case fall through to an empty label, matching the
                // fallback of every other method here.
                default:
                    return string.Empty;
            }
        }
    }
}
