using System.Collections;
using UnityEngine;
using Xunit;

public class StateProbe : LsState<StateProbe.Step>
{
    public enum Step { IDLE, RUN }

    public int runs;

    IEnumerator RUN_STATE()
    {
        runs++;
        yield return null;
        runs++;
    }
}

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

    [Fact]
    public void GotoStartsTheStateCoroutineByName()
    {
        StateProbe probe = null;
        Host.Build(() => probe = new GameObject("probe").AddComponent<StateProbe>());
        probe.Goto(StateProbe.Step.RUN);
        Assert.Equal(1, probe.runs);
        Host.Frame();
        Assert.Equal(2, probe.runs);
    }
}
