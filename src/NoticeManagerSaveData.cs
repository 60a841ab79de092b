using System;
using System.Collections.Generic;

/// <summary>
/// Notices kept in the player prefs, each with the date it was last shown.
/// </summary>
[Serializable]
public class NoticeManagerSaveData
{
    public List<NoticeData> noticeList = new List<NoticeData>();
}
