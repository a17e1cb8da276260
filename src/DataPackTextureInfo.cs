/// <summary>
/// Holds a frame's file name and its rectangle as floats.
/// </summary>
public class DataPackTextureInfo
{
    public string fileName;
    public float x;
    public float y;
    public float w;
    public float h;
}
