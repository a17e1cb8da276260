using System;

/// <summary>
/// A frame's rectangle in atlas pixels, measured from the top edge.
/// </summary>
[Serializable]
public class DPTextureFrame
{
    public int x;
    public int y;
    public int w;
    public int h;
}
