using System;
using System.Collections.Generic;
using Ixvirex;

public enum MissionFlag
{
    Progress = 0,
    Complete = 1,
    TakeRest = 2,
    WaitNewMission = 3
}

/// <summary>
/// A daily mission from the server: its text key, difficulty, state, progress and, while a new one
/// is awaited, when it comes.
/// </summary>
public class MissionVO
{
    public string Id;
    public int Difficult;
    public int Flag;
    public int Num;
    public int Condition;
    public DateTime Time;

    public MissionVO(Dictionary<string, object> dict)
    {
        Id = dict.GetStringValue("id");
        Difficult = dict.GetIntValue("difficult");
        Flag = dict.GetIntValue("flag");
        Num = dict.GetIntValue("num");
        Condition = dict.GetIntValue("condition");
        Time = DateTime.Now.AddSeconds(dict.GetIntValue("remain_time"));
    }
}
