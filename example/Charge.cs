// The "charge" screen: the charge bar (U_SPGunCollect) in the frame loop, driven by the input's steps:
// {"steps": [{"call": "Collect", "arg": true}, {"call": "Show"}, {"frames": 10}, ...]}
using System;
using LitJson;
using UnityEngine;

static class ChargeExample
{
    public static void Run(JsonData input)
    {
        var bar = Engine.Load<U_SPGunCollect>("SPGunCollect");
        JsonData steps = input["steps"];
        for (int i = 0; i < steps.Count; i++)
        {
            JsonData step = steps[i];
            if (step.ContainsKey("frames"))
            {
                for (int f = 0; f < (int)step["frames"]; f++)
                {
                    Engine.Frame();
                    Console.WriteLine("t={0:F2}s fill={1:F3} alpha={2} active={3}", Time.time, bar.CollectSlider.fillAmount, bar.GroupContainer.alpha, bar.ObjectEnable);
                }
                continue;
            }
            string call = (string)step["call"];
            Console.WriteLine("> " + call + (step.ContainsKey("arg") ? "(" + step["arg"].ToJson() + ")" : "()"));
            if (call == "Collect") bar.Collect((bool)step["arg"]);
            else if (call == "Show") bar.Show();
        }
    }
}
