/// <summary>
/// Saved statistics record holding one string field, AllTimeData.
/// </summary>
public class StatisticsSaveData
{
	public string AllTimeData;
}
