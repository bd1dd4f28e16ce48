using Xunit;

public class EngineJoinTests : GameTest
{
    [Fact]
    public void CsvLoaderReadsTheLevelTable()
    {
        N5CSVParserLevel table = new N5CSVParserLevel();
        table.Load();
        Assert.Equal("15", table.GetString(5, "HP"));
        Assert.Null(table.GetString(5, "NO_SUCH_COLUMN"));
    }
}
