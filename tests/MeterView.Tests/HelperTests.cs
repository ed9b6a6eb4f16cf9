/*
 * Checks the MVHelper conversions used for meter messages: checksum, hex, binary and float forms,
 * the numeric test, raising an event by name, and placing a decimal point. It also checks the
 * GetTagValue string extension. Each assertion is a worked example of an input and its expected
 * output.
 */
using System;
using StringExtensions;
using Xunit;

namespace MeterView.Tests
{
    public class HelperTests
    {
        [Fact]
        public void CheckSumIsTheTwosComplementOfTheCharacterSum()
        {
            // The ASCII codes are summed and the low byte negated. For example, '1'+'0' =
            // 0x31+0x30 = 0x61, and 0x100-0x61 = 0x9F. Likewise 'F'+'0' = 0x76 gives 0x8A, and
            // '3'+'9'+'0' = 0x9C gives 0x64.
            Assert.Equal("9F", MVHelper.CheckSum("10"));
            Assert.Equal("8A", MVHelper.CheckSum("F0"));
            Assert.Equal("64", MVHelper.CheckSum("390"));
        }

        [Fact]
        public void HexAndBinaryConversions()
        {
            Assert.Equal("1A", MVHelper.Dec2Hex(26));
            // Four hex digits are read as a signed 16-bit value, so FFFF is -1.
            Assert.Equal(-1, MVHelper.Hex2Dec("FFFF"));
            Assert.Equal("00011010", MVHelper.Hex2Bin("1A"));
            // Each group of four bits becomes one digit: 0001 0001 1010 0100 gives 11A4.
            Assert.Equal("11A4", MVHelper.Bin2Hex("0001000110100100"));
            // Each space-separated pair becomes one character. In the next case the result ends at
            // the 03 pair, and the pairs after it are dropped.
            Assert.Equal("F0\"SFT031\"", MVHelper.Hex2DecString("46 30 22 53 46 54 30 33 31 22 "));
            Assert.Equal("F0\u0003", MVHelper.Hex2DecString("46 30 03 41 42 "));
            Assert.Equal(new byte[] { 0x01, 0xA3 }, MVHelper.StringToByteArray("01A3"));
        }

        [Fact]
        public void FloatsTravelAsBigEndianHex()
        {
            // 3F800000 is the IEEE single-precision 1.0 written most significant byte first; fewer
            // than eight digits throws FormatException.
            Assert.Equal(1.0f, MVHelper.HexToFloat("3F800000"));
            Assert.Equal("43C80000", MVHelper.FloatToHex(400f));
            Assert.Equal(-2.5f, MVHelper.HexToFloat(MVHelper.FloatToHex(-2.5f)));
            Assert.Throws<FormatException>(() => MVHelper.HexToFloat("3F8"));
        }

        [Fact]
        public void IsNumericTakesAPointOnlyWhereIntegersAreNotEnforced()
        {
            Assert.True(MVHelper.IsNumeric("1.5"));
            // With the integer flag set, a decimal point makes the text non-numeric.
            Assert.False(MVHelper.IsNumeric("1.5", true));
            Assert.True(MVHelper.IsNumeric("15", true));
        }

        [Fact]
        public void FireEventWithoutSubscribersDoesNothing()
        {
            // The call must return without throwing when nothing is subscribed.
            MVHelper.FireEvent(new InvokeFromMe(), "RaiseMe", null, null);
        }

        [Fact]
        public void MoveDecimalPointPlacesThePointAmongTheLastFourDigits()
        {
            // A count of 0 removes the point and any leading zeros. Other counts put the point
            // that many digits from the right, dropping a plus sign and adding a leading zero
            // where needed. Text that is not a number comes back unchanged.
            Assert.Equal("125", MVHelper.MoveDecimalPoint("12.5", 0));
            Assert.Equal("-7", MVHelper.MoveDecimalPoint("-0.07", 0));
            Assert.Equal("12.5", MVHelper.MoveDecimalPoint("125", 1));
            Assert.Equal("1.25", MVHelper.MoveDecimalPoint("+125", 2));
            Assert.Equal("0.125", MVHelper.MoveDecimalPoint("125", 3));
            Assert.Equal("abc", MVHelper.MoveDecimalPoint("abc", 2));
        }

        [Fact]
        public void GetTagValueReadsBetweenTagAndEndTag()
        {
            // The value lies between <SP1> and <SP1END>, and asking for an absent tag throws
            // ArgumentException.
            Assert.Equal("5.00", "<SP1>5.00<SP1END>".GetTagValue("SP1"));
            Assert.Throws<ArgumentException>(() => "<SP1>5.00<SP1END>".GetTagValue("SP2"));
        }
    }
}
