namespace Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference
{
    public enum IconId
    {
        Default,
        Circle,
        Node,
        Camera
    }

    public enum PathId
    {
        Default,
        BetweenSelectedNodes,
        Between3SelectedNodes
    }

    public enum PolygonId
    {
        Default,
        Second
    }
}
