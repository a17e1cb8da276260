/// <summary>
/// Two platform values, Android and Amazon, numbered 0 and 1.
/// </summary>
public enum PlatformType
{
    Android,
    Amazon
}
