// The "banner" screen: the pre-match banner (Banner_V3) in its scene, with the server stand-in
// playing the input's scenario. The input's steps run frames or make the lobby's call:
// {"scenario": {...}, "steps": [{"seconds": 0.2}, {"call": "AutoJoinGame", "mode": 3}, ...]}
// It prints the labels, the map picture, the two views' alphas and Ready whenever they change.
using System;
using System.Collections.Generic;
using Ixvirex.Tank.UI.V3;
using LitJson;
using UnityEngine;

static class BannerExample
{
    public static void Run(JsonData input)
    {
        var banner = Engine.Load<Banner_V3>("Banner", SetUpScene);
        var server = Program.StartServer(input);
        var shown = new Dictionary<string, string>();
        try
        {
            Print(banner, shown);
            JsonData steps = input["steps"];
            for (int i = 0; i < steps.Count; i++)
            {
                JsonData step = steps[i];
                if (step.ContainsKey("seconds"))
                {
                    int frames = Mathf.CeilToInt((float)Seconds(step["seconds"]) / Engine.DeltaTime - 1e-3f);
                    for (int f = 0; f < frames; f++)
                    {
                        Engine.Frame();
                        // Gives the server's answers time to arrive, as a real frame would.
                        System.Threading.Thread.Sleep(5);
                        Print(banner, shown);
                    }
                    continue;
                }
                string call = (string)step["call"];
                if (call == "AutoJoinGame")
                {
                    int mode = (int)step["mode"];
                    Console.WriteLine("t={0:F2}s > AutoJoinGame({1}, -99)", Time.time, mode);
                    Client.Instance.AutoJoinGame(mode, -99);
                }
                else
                {
                    Console.Error.WriteLine("unknown call " + call);
                }
            }
        }
        finally
        {
            Engine.Reset();
            server.Dispose();
        }
    }

    /// <summary>
    /// What the banner's scene holds as data: FadeIn brings the mode view (FadeInGroup) from 0 to
    /// 1 and FadeOut takes the finding view (FadeOutGroup) from 1 to 0, each over half a second.
    /// </summary>
    public static void SetUpScene(Banner_V3 banner)
    {
        banner.FadeIn.Target = banner.FadeInGroup;
        banner.FadeIn.MemberName = "alpha";
        banner.FadeIn.StartValue = 0f;
        banner.FadeIn.EndValue = 1f;
        banner.FadeIn.Duration = 0.5f;
        banner.FadeOut.Target = banner.FadeOutGroup;
        banner.FadeOut.MemberName = "alpha";
        banner.FadeOut.StartValue = 1f;
        banner.FadeOut.EndValue = 0f;
        banner.FadeOut.Duration = 0.5f;
    }

    static double Seconds(JsonData value)
    {
        return value.IsDouble ? (double)value : (int)value;
    }

    static void Print(Banner_V3 banner, Dictionary<string, string> shown)
    {
        Show(shown, "finding-match label", banner.FindingMatchLabel.text);
        Show(shown, "mode title", banner.GameModeLabel.text);
        Show(shown, "mode description", banner.GameModeDescriptionLabel.text);
        Show(shown, "map picture", banner.MapTexture.texture != null ? banner.MapTexture.texture.name : "(none)");
        Show(shown, "views", string.Format("finding alpha={0:F2} mode alpha={1:F2} Ready={2}",
            banner.FadeOutGroup.alpha, banner.FadeInGroup.alpha, banner.Ready));
    }

    static void Show(Dictionary<string, string> shown, string what, string value)
    {
        string before;
        if (shown.TryGetValue(what, out before) && before == value) return;
        shown[what] = value;
        Console.WriteLine("t={0:F2}s {1}: {2}", Time.time, what, string.IsNullOrEmpty(value) ? "(empty)" : value);
    }
}
