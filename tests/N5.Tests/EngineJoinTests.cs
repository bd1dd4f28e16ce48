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

        // A quoted cell keeps its comma, and the cells after it stay in their columns.
        N5CSVParserLanguage strings = new N5CSVParserLanguage();
        strings.Load();
        Assert.Equal("Enjoying the game? If so, please rate us!", strings.GetString(10026, "English"));
        Assert.Equal("Vous aimez le jeu ? Notez-nous !", strings.GetString(10026, "French"));
    }
}
