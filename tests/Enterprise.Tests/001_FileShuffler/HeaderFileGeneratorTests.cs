/*
 * Turns file names into JHDR header XML with HeaderFileGenerator's two formats. Nordevik names are
 * underscore-separated positional fields, and Brarenix names are underscore-separated key;value
 * pairs. The tests pin the output elements, the offset and size arithmetic, and
 * culture-independent number parsing and printing. They also pin the exact exceptions thrown for
 * fields that are not numbers.
 */
using System;
using System.Globalization;
using System.Threading;
using FileShuffler;
using Xunit;

namespace Enterprise.Tests.FileShufflerTests
{
    public class HeaderFileGeneratorTests
    {
        [Fact]
        public void NordevikNameGivesPrintModeMediaAndOffsetInPoints()
        {
            // Fields are mode Draft, media Vinyl, then 2 and A4, then offsets 10 and 20. Each
            // offset appears multiplied by 2.835, and the expected text uses the same product so
            // the digits match.
            string xml = HeaderFileGenerator.GenerateNordevikHeaderFile(HeaderFileGenerator.ParseNordevikFilename("Draft_Vinyl_2_A4_10_20_0_0_0_0_0"));

            Assert.Contains("<DeleteJHDRfile type=\"bool\">1</DeleteJHDRfile>", xml);
            Assert.Contains("<PrintMode name=\"Draft\" />", xml);
            Assert.Contains("<Media name=\"Vinyl\" />", xml);
            Assert.Contains("<Offset PositionType=\"0\" x=\"" + (10 * 2.835) + "\" y=\"" + (20 * 2.835) + "\" />", xml);
            Assert.DoesNotContain("<Template", xml);

            string rightAligned = HeaderFileGenerator.GenerateNordevikHeaderFile(HeaderFileGenerator.ParseNordevikFilename("Draft_Vinyl_2_A4_-1_20"));
            // An x of -1 switches PositionType to 1 and is written as -1, not scaled.
            Assert.Contains("<Offset PositionType=\"1\" x=\"-1\"", rightAligned);
        }

        [Fact]
        public void NumbersInTheNameAndTheHeaderUseADecimalPointInEveryCulture()
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as the decimal separator. The finally block restores the
            // old culture so later tests on this thread are not affected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                string offset = HeaderFileGenerator.GenerateNordevikHeaderFile(HeaderFileGenerator.ParseNordevikFilename("Draft_Vinyl_2_A4_10.5_20"));
                Assert.Contains(" x=\"" + (10.5 * 2.835).ToString(CultureInfo.InvariantCulture) + "\"", offset);

                string size = HeaderFileGenerator.GenerateBrarenixHeaderFile(HeaderFileGenerator.ParseBrarenixFilename("SP;12.5"));
                // SP;12.5 gives SizeType 1, with the percentage divided by 100 for both width and
                // height.
                Assert.Contains("<Size SizeType=\"1\" width=\"0.125\" height=\"0.125\" />", size);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        [Fact]
        public void NordevikNameWithoutNumbersThrows()
        {
            // Assert.Throws needs exactly Exception. A word where a number belongs and a name with
            // too few fields both throw it.
            Assert.Throws<Exception>(() => HeaderFileGenerator.GenerateNordevikHeaderFile(HeaderFileGenerator.ParseNordevikFilename("Draft_Vinyl_2_A4_left_20")));
            Assert.Throws<Exception>(() => HeaderFileGenerator.GenerateNordevikHeaderFile(HeaderFileGenerator.ParseNordevikFilename("Draft_Vinyl")));
        }

        [Fact]
        public void BrarenixNameGivesEveryKeyedSetting()
        {
            // Pairs are split on underscores and each key from its value on a semicolon. The
            // unknown key ZZ leaves no trace in the output.
            string xml = HeaderFileGenerator.GenerateBrarenixHeaderFile(HeaderFileGenerator.ParseBrarenixFilename(
                "PM;Draft_mn;Vinyl_SL;2_SF;210-297_XR;5_YR;-1_RO;90_CG;2-3_CS;5-7_CO;4_PC;2_ZZ;ignored"));

            // The exact string fixes element order, one-space indents and \n endings. CG, CS and
            // CO together form CopyGroupInfo, SL puts the media name into Template, SF
            // width-height gives SizeType 0, and XR/YR give an unscaled Offset with PositionType
            // 2.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>\n<JHDR>\n"
                + " <DeleteJHDRfile type=\"bool\">1</DeleteJHDRfile>\n"
                + " <PageCopies type=\"int\">2</PageCopies>\n"
                + " <CopyGroupInfo>\n   <Columns>2</Columns>\n   <Rows>3</Rows>\n   <XSpacing>5</XSpacing>\n   <YSpacing>7</YSpacing>\n   <Copies>4</Copies>\n </CopyGroupInfo>\n"
                + " <PrintMode name=\"Draft\" />\n"
                + " <Media name=\"Vinyl\" />\n"
                + " <Template name=\"Vinyl\" slot=\"2\" />\n"
                + " <Size SizeType=\"0\" width=\"210\" height=\"297\" />\n"
                + " <Offset PositionType=\"2\" x=\"5\" y=\"-1\" />\n"
                + " <Rotate type=\"int\">90</Rotate>\n"
                + "</JHDR>\n", xml);
        }

        /// <summary>
        /// CG, CS and CO failures all share the copy-group message.
        /// </summary>
        [Theory]
        [InlineData("PM;Draft_CG;2-x", "Invalid numbers used for header file: copy group info")]
        [InlineData("CS;a-7", "Invalid numbers used for header file: copy group info")]
        [InlineData("CO;many", "Invalid numbers used for header file: copy group info")]
        [InlineData("PC;1.5", "Invalid numbers used for header file: page copies")]
        [InlineData("SP;half", "Invalid numbers used for header file: size percent")]
        public void BrarenixNameWithAnInvalidNumberThrowsItsLocalisedMessage(string name, string message)
        {
            Exception ex = Assert.Throws<Exception>(() => HeaderFileGenerator.GenerateBrarenixHeaderFile(HeaderFileGenerator.ParseBrarenixFilename(name)));
            Assert.Equal(message, ex.Message);
        }
    }
}
