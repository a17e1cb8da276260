using System;

[Serializable]
public class InfoData
{
    // Unix seconds; identifies the news item.
    public int InfoDate;
}
