/// <summary>
/// Holds a pair of integer grid coordinates, x and y.
/// </summary>
public class Location
{
    public int x;
    public int y;
}
