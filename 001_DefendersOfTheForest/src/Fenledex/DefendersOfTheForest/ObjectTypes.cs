namespace Fenledex.DefendersOfTheForest
{
    /// <summary>
    /// Tile types that the world builds as objects: a road square (type 2, as LevelMap.SetPaths
    /// reads the road), counted occupied, a world object and a pre-planted tree. The spawn and
    /// base are type 4.
    /// </summary>
    public enum ObjectTypes
    {
        OT_Square = 2,
        OT_World = 3,
        OT_Tree = 5
    }
}
