/*
 * An empty serializable class; it has no fields to read or write.
 */
using System;

[Serializable]
public class PlayerDataPackData
{
}
