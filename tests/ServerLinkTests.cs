/*
 * Checks that messages sent by a GameServer reach the Client singleton through a Socket component.
 * Run clears state, counts OnGameStat raises, and steps frames until a team result arrives.
 */
using UnityEngine;
using Xunit;

public class ServerLinkTests
{
    const string Session = "{\"cmd\":\"session\",\"account\":\"A\",\"cash\":50}";
    const string Result = "{\"cmd\":\"game_stat\",\"team_score\":{\"1\":3,\"2\":1},\"detail\":{"
        + "\"A\":{\"stat1\":2,\"score\":[120,0,0]},\"B\":{\"stat1\":1,\"score\":[80,5,0]},\"C\":{\"dead\":3,\"score\":[40,0,1]}}}";

    static int Run(string openingMessages)
    {
        Engine.Reset();
        Client.Instance.ClearGameStat();
        int raised = 0;
        System.Action count = () => raised++;
        Client.Instance.OnGameStat += count;
        using (new GameServer("{\"opening\":[" + openingMessages + "]}"))
        {
            new GameObject("Socket").AddComponent<Socket>();
            Assert.True(Engine.RunUntil(() => Client.Instance.TeamGameStat != null));
            // Three extra frames let a second OnGameStat raise show up in the count before the
            // server is disposed.
            Engine.Frames(3);
        }
        // Client.Instance outlives the test, so the handler is removed to keep counts from adding
        // up across tests.
        Client.Instance.OnGameStat -= count;
        return raised;
    }

    [Fact]
    public void EndOfMatchResultArrivesOverTheLink()
    {
        Assert.Equal(1, Run(Session + "," + Result));
        var stat = Client.Instance.TeamGameStat;
        Assert.Equal(3, stat.TeamScore[1]);
        Assert.Equal(1, stat.TeamScore[2]);
        Assert.Equal(3, stat.Details.Count);
        // B's score array is 80, 5, 0, and the expected total is 85.
        Assert.Equal(85, stat.Details["B"].Score);
        // MyGameStat is the detail entry for the session's account "A".
        Assert.Same(stat.Details["A"], Client.Instance.MyGameStat);
        Assert.Equal(50, Client.Instance.SessionInfo.Cash);
    }

    [Fact]
    public void UnknownCommandChangesNothingAndTheLinkGoesOn()
    {
        // The unknown command names account Z, so the asserts below show that it changed nothing
        // and that the later result was still handled.
        Assert.Equal(1, Run(Session + ",{\"cmd\":\"no_such_command\",\"account\":\"Z\",\"result\":2}," + Result));
        Assert.Equal("A", Client.Instance.SessionInfo.Account);
        Assert.Equal(120, Client.Instance.MyGameStat.Score);
    }
}
