public enum PackState
{
}
