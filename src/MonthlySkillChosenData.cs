using System;

/// <summary>
/// The monthly event's data from the server: its id, the skill ids laid on the card in order,
/// and the id of the final upgrade skill.
/// </summary>
[Serializable]
public class MonthlySkillChosenData
{
    public string Id;
    public int[] BingoSkillIdList = new int[0];
    public int FinalId;
}
