/*
 * Checks each formatter's Format against fixed inputs: numbers take the given format string, text
 * comes back as it is, and null becomes empty. The device formatters scale revisions and factors.
 * Every formatter is built with a null device and one shared definition. The last test checks that
 * InitializeFormatter sets IsInitialized before it raises FormatterInitialized.
 */
using SOLRELIO.Formatters;
using Xunit;

namespace SOLRELIO.Tests
{
    public class FormatterTests
    {
        /// <summary>
        /// Default definition shared by every test and passed, with a null device, to each
        /// formatter.
        /// </summary>
        static FormatterDefinition Def = new FormatterDefinition();

        [Fact]
        public void FloatFormatterAppliesFormatAndSwitchesToExponentForWideValues()
        {
            var f = new FloatFormatter(null, Def, TestPackage.Log);
            Assert.Equal("12.50", f.Format(12.5, "0.00"));
            Assert.Equal("1.5", f.Format(1.5, null));
            // 123456789012.5 is too wide for "0.00", so the assert expects exponent form with six
            // significant digits instead.
            Assert.Equal("1.23457e+011", f.Format(123456789012.5, "0.00"));
            // 4.2E-05 with five decimals expects 0.00004: small values keep the fixed format, and
            // the digits past the fifth decimal are dropped.
            Assert.Equal("0.00004", f.Format(4.2E-05, "0.00000"));
            // Values that are not numbers come back as their text, and null gives the empty
            // string.
            Assert.Equal("abc", f.Format("abc", "0.00"));
            Assert.Equal(string.Empty, f.Format(null, "0.00"));
        }

        [Fact]
        public void FloatFormatterFormatsASmallQuotientWithManyDecimals()
        {
            // 1 / 3000 = 0.000333..., which five decimals expect as 0.00033 and not as an exponent
            // form.
            Assert.Equal("0.00033", new FloatFormatter(null, Def, TestPackage.Log).Format(1.0 / 3000, "0.00000"));
        }

        [Fact]
        public void IntegerFormattersScaleAndPad()
        {
            Assert.Equal("00042", new IntFormatter(null, Def, TestPackage.Log).Format(42, "D5"));
            // A string is neither scaled nor padded, even when it reads as a number.
            Assert.Equal("12.0", new IntFormatter(null, Def, TestPackage.Log).Format("12.0", "D5"));
            Assert.Equal("0xFF", new HexaFormatter(null, Def, TestPackage.Log).Format(255, null));
            // With a non-null format, 16000 is expected as 0.5; with a null format it comes back
            // unscaled.
            Assert.Equal("0.5", new RetryTimeFormatter(null, Def, TestPackage.Log).Format(16000, "x"));
            Assert.Equal("16000", new RetryTimeFormatter(null, Def, TestPackage.Log).Format(16000, null));
        }

        [Fact]
        public void DeviceFormattersScaleRevisionsAndFactors()
        {
            Assert.Equal("2.05", new SOLRELIO.DTM5700FFBL.TwoDecimalSoftwareRevisionFormatter(null, Def, TestPackage.Log).Format(205, null));
            // The factor string 0.5 is expected as 50, while text that is no number comes back
            // unchanged.
            Assert.Equal("50", new SOLRELIO.DTM5700FFBL.ScalingFactorFormatter(null, Def, TestPackage.Log).Format("0.5", null));
            Assert.Equal("n/a", new SOLRELIO.DTM5700FFBL.ScalingFactorFormatter(null, Def, TestPackage.Log).Format("n/a", null));
        }

        [Fact]
        public void TextFormattersPassValuesThrough()
        {
            Assert.Equal("7", new StringFormatter(null, Def, TestPackage.Log).Format(7, "0.00"));
            Assert.Equal(string.Empty, new GenericFormatter(null, Def, TestPackage.Log).Format(null, null));
        }

        [Fact]
        public void InitializeMarksFormatterReadyAndNotifies()
        {
            var f = new GenericFormatter(null, Def, TestPackage.Log);
            bool raised = false;
            // The handler reads IsInitialized when the event fires, so raised is true only if the
            // flag is set before the notification.
            f.FormatterInitialized += (s, e) => raised = f.IsInitialized;
            f.InitializeFormatter();
            Assert.True(raised);
        }
    }
}
