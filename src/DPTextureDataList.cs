using System;

/// <summary>
/// A texture atlas's frame list (TexturePacker array format).
/// </summary>
[Serializable]
public class DPTextureDataList
{
    public DPTextureData[] frames;
}
