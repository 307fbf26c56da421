/// <summary>
/// Four edges; as plain enum values, Top is 0, Left 1, Bottom 2 and Right 3.
/// </summary>
public enum CameraEdge
{
    Top,
    Left,
    Bottom,
    Right
}
