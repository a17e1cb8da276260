/*
 * Empty serializable friend entry; friendsList holds entries with no fields.
 */
using System;

[Serializable]
public class FriendData
{
}
