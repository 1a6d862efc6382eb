/*
 * Checks that the reader accepts exactly three non-empty semicolon-separated fields and returns
 * them in serial, owner, edition order.
 */
using Xunit;

public class LegacyLicenseReaderTests
{
    [Fact]
    public void ReadsSerialOwnerAndEdition()
    {
        LegacyLicenseReader reader = new LegacyLicenseReader("S-1001;Some Owner;Standard");

        Assert.True(reader.IsValid());
        Assert.Equal("S-1001", reader.GetSerial());
        Assert.Equal("Some Owner", reader.GetOwner());
        Assert.Equal("Standard", reader.GetEdition());
    }

    /// <summary>
    /// Null input, too few fields, an empty middle field and too many fields must each give an
    /// invalid reader.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("S-1001;Some Owner")]
    [InlineData("S-1001;;Standard")]
    [InlineData("S-1001;Some Owner;Standard;Extra")]
    public void IsInvalidWithoutAllThreeFields(string data)
    {
        Assert.False(new LegacyLicenseReader(data).IsValid());
    }
}
