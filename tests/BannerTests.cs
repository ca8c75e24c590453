using System.Collections.Generic;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

public class BannerTests
{
    /// <summary>
    /// The server answers auto_join with a success followed by a judge_ready for game mode 3 on
    /// Desert with a level limit of 30.
    /// </summary>
    const string BloodyBattleOnDesert = @"{ ""answers"": { ""auto_join"": [
        { ""cmd"": ""auto_join"", ""result"": 1, ""messages"": [] },
        { ""cmd"": ""judge_ready"", ""game_mode"": 3, ""scene"": ""Desert"", ""exp_mode"": 0, ""bloody_battle_level_limit"": 30 } ] } }";

    /// <summary>The banner in its scene: FadeIn takes the mode view 0 to 1, FadeOut the finding view 1 to 0.</summary>
    static Banner_V3 LoadBanner()
    {
        return Engine.Load<Banner_V3>("Banner", b =>
        {
            b.FadeIn.Target = b.FadeInGroup;
            b.FadeIn.MemberName = "alpha";
            b.FadeIn.StartValue = 0f;
            b.FadeIn.EndValue = 1f;
            b.FadeIn.Duration = 0.5f;
            b.FadeOut.Target = b.FadeOutGroup;
            b.FadeOut.MemberName = "alpha";
            b.FadeOut.StartValue = 1f;
            b.FadeOut.EndValue = 0f;
            b.FadeOut.Duration = 0.5f;
        });
    }

    [Fact]
    public void JudgeReadyForBloodyBattleOnDesertShowsTheModeAndMapThenReadyASecondLater()
    {
        Engine.Reset();
        var server = new GameServer(BloodyBattleOnDesert);
        try
        {
            var banner = LoadBanner();
            new GameObject("Socket").AddComponent<Socket>();
            // One frame lets the banner start and set its waiting text.
            Engine.Frame();
            Assert.Equal(Localization2.Localize("inf044"), banner.FindingMatchLabel.text);

            // The recorded command shows BloodyBattle sent as 3, with -99 passed through
            // unchanged.
            Client.Instance.AutoJoinGame((int)GameMode.BloodyBattle, -99);
            // The texture arriving marks when the banner is shown; the wait for Ready is timed
            // from here.
            Assert.True(Engine.RunUntil(() => banner.MapTexture.texture != null));
            float shown = Time.time;
            Assert.Equal(new List<string> { @"{""cmd"":""auto_join"",""args"":[3,-99]}" }, server.ReceivedCommands("auto_join"));
            Assert.Equal("Desert", Client.Instance.SceneName);
            Assert.Equal(30, Client.Instance.SessionInfo.BloodyBattleLevelLimit);
            Assert.Equal(Localization2.Localize("mod006"), banner.GameModeLabel.text);
            // The description is the mod008 text formatted with the level limit 30 from
            // judge_ready.
            Assert.Equal(string.Format(Localization2.Localize("mod008"), 30), banner.GameModeDescriptionLabel.text);
            Assert.Contains("30", banner.GameModeDescriptionLabel.text);
            // The texture is named "Map_" plus the scene name.
            Assert.Equal("Map_Desert", banner.MapTexture.texture.name);

            // After 0.9 s both 0.5 s fades are done but Ready is still false; it turns true
            // between 0.95 and 1.1 s after the texture appeared.
            Engine.RunSeconds(0.9f);
            Assert.Equal(1f, banner.FadeInGroup.alpha);
            Assert.Equal(0f, banner.FadeOutGroup.alpha);
            Assert.False(banner.Ready);
            Assert.True(Engine.RunUntil(() => banner.Ready, 1f));
            Assert.InRange(Time.time - shown, 0.95f, 1.1f);
        }
        finally
        {
            // Engine is reset before the server is disposed, also when an assertion fails.
            Engine.Reset();
            server.Dispose();
        }
    }

    [Fact]
    public void JudgeReadyForASceneWithoutABundlePlaysNoFadeAndTurnsReadyThroughTheFailure()
    {
        Engine.Reset();
        var banner = LoadBanner();
        Engine.Frame();

        // Game mode 0 gives the mod001 and mod003 texts.
        Client.Instance.Receive(@"{ ""cmd"": ""judge_ready"", ""game_mode"": 0, ""scene"": ""Nowhere"", ""exp_mode"": 0 }");
        Assert.Equal(Localization2.Localize("mod001"), banner.GameModeLabel.text);
        Assert.Equal(Localization2.Localize("mod003"), banner.GameModeDescriptionLabel.text);
        // The banner's load is still under way: asking again gives the same unit.
        var unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.Icon, "Map_Nowhere");
        int failures = 0;
        unit.Event_OnDownloadFailed += u => failures++;
        Assert.False(banner.Ready);

        // Over these 45 frames neither group leaves its starting alpha, so no fade is played.
        for (int i = 0; i < 45; i++)
        {
            Engine.Frame();
            Assert.Equal(1f, banner.FadeOutGroup.alpha);
            Assert.Equal(0f, banner.FadeInGroup.alpha);
        }
        // The failure event fires exactly once. Ready turns true through the failure, with no
        // texture set and both tweens stopped.
        Assert.Equal(1, failures);
        Assert.True(unit.IsFailed);
        Assert.Null(unit.Target);
        Assert.True(banner.Ready);
        Assert.Null(banner.MapTexture.texture);
        Assert.Equal(DaikonForge.Tween.TweenState.Stopped, banner.FadeIn.State);
        Assert.Equal(DaikonForge.Tween.TweenState.Stopped, banner.FadeOut.State);
        Engine.Reset();
    }

    [Fact]
    public void AJoinErrorShowsItsTextAndOnlyASuccessfulLeaveResetsTheViewsAndReady()
    {
        Engine.Reset();
        var banner = LoadBanner();
        Engine.Frame();

        // A join error replaces the waiting text with inf105.
        Client.Instance.Receive(@"{ ""cmd"": ""join_game_info_error"" }");
        Assert.Equal(Localization2.Localize("inf105"), banner.FindingMatchLabel.text);

        Client.Instance.Receive(@"{ ""cmd"": ""judge_ready"", ""game_mode"": 3, ""scene"": ""Desert"", ""exp_mode"": 0, ""bloody_battle_level_limit"": 30 }");
        Assert.True(Engine.RunUntil(() => banner.Ready));
        Assert.Equal(1f, banner.FadeInGroup.alpha);
        Assert.Equal(0f, banner.FadeOutGroup.alpha);

        // A leave with result 0 changes nothing; only result 1 below sets Ready back to false and
        // returns FadeIn to 0 and FadeOut to 1.
        Client.Instance.Receive(@"{ ""cmd"": ""leave_room"", ""result"": 0, ""messages"": [""not in a room""] }");
        Assert.True(banner.Ready);
        Assert.Equal(1f, banner.FadeInGroup.alpha);
        Assert.Equal(0f, banner.FadeOutGroup.alpha);

        Client.Instance.Receive(@"{ ""cmd"": ""leave_room"", ""result"": 1, ""messages"": [] }");
        Assert.False(banner.Ready);
        Assert.Equal(0f, banner.FadeInGroup.alpha);
        Assert.Equal(1f, banner.FadeOutGroup.alpha);
        Engine.Reset();
    }

    [Fact]
    public void TheAssetLoaderKeepsALoadedBundleAndTriesAFailedOneAgain()
    {
        Engine.Reset();
        var desert = AssetLoader.Instance.Load(AssetLoader.AssetFolder.Icon, "Map_Desert");
        var missing = AssetLoader.Instance.Load(AssetLoader.AssetFolder.Icon, "Map_Missing");
        Assert.False(desert.IsDone);
        Assert.False(missing.IsDone);
        // Two frames finish both loads, one as loaded and one as failed.
        Engine.Frames(2);

        Assert.True(desert.IsDone);
        Assert.False(desert.IsFailed);
        Assert.Equal("Map_Desert", desert.Target.LoadAsset<Texture>("Map_Desert").name);
        // A loaded bundle is kept, so loading it again returns the same unit, while a failed one
        // gets a new unit on the next try.
        Assert.Same(desert, AssetLoader.Instance.Load(AssetLoader.AssetFolder.Icon, "Map_Desert"));
        Assert.True(missing.IsFailed);
        Assert.NotSame(missing, AssetLoader.Instance.Load(AssetLoader.AssetFolder.Icon, "Map_Missing"));
        Engine.Reset();
    }
}
