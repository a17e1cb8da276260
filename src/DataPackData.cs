/*
 * A data pack's entry for one player, holding names and two image URLs.
 */
using System;

[Serializable]
public class DataPackData
{
    public int PlayerDataID;
    public string ImageURL;
    public string ImageURLAction;
    public string Nickname;
    public string Surname;
    public string Forename;
}
