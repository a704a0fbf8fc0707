/*
 * Tests _Version: missing parts are padded with zeros to three, so "1.2" gives "1.2.0". Comparison
 * starts at the first part, so 7.0.0 is greater than 1.2.3.
 */
using Xunit;

public class VersionTests
{
    [Fact]
    public void ParsesAndCompares()
    {
        _Version full = new _Version("1.2.3");
        _Version two = new _Version("1.2");
        _Version one = new _Version("7");
        Assert.Equal("1.2.3", full.text);
        Assert.Equal("1.2.0", two.text);
        Assert.Equal("7.0.0", one.text);
        Assert.True(full.GreaterThan(ref two));
        Assert.False(two.GreaterThan(ref full));
        Assert.True(one.GreaterThan(ref full));
        _Version same = new _Version("1.2.3");
        Assert.True(full.Equal(ref same));
        Assert.True(full.GreaterOrEqual(ref same));
        Assert.False(two.GreaterOrEqual(ref full));
        // The parameterless form reads the running assembly's version.
        Assert.Equal(typeof(_Version).Assembly.GetName().Version.ToString(3), new _Version().text);
    }
}
