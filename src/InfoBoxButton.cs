/// <summary>
/// A button of an InfoBox: its label and the action it runs (0 close, 1 retry sign-in, 2 quit,
/// 6 start the tutorial).
/// </summary>
public class InfoBoxButton
{
    public string label;
    public int action;

    public InfoBoxButton(string label, int action)
    {
        this.label = label;
        this.action = action;
    }
}
