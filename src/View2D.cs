/// <summary>
/// The plane a 2D area lies in: the two world axes it uses.
/// </summary>
public enum View2D
{
    XY,
    XZ,
    YZ,
}
