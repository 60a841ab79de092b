/*
 * Holds one notice id and the date it was last shown.
 */
using System;

public class NoticeData
{
    public string noticeId;
    public DateTime shownDate;

    public NoticeData(string noticeId, DateTime shownDate)
    {
        this.noticeId = noticeId;
        this.shownDate = shownDate;
    }
}
