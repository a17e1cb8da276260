/*
 * One named atlas frame, as listed in DPTextureDataList's frames.
 */
using System;

[Serializable]
public class DPTextureData
{
    public string filename;
    public DPTextureFrame frame = new DPTextureFrame();
}
