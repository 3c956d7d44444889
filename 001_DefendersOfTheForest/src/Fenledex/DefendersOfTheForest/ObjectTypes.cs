namespace Fenledex.DefendersOfTheForest
{
    /// <summary>
    /// Tile types that the world builds as objects: a flat blocked square, a world object and a
    /// pre-planted tree. Road is type 2 and the spawn and base are type 4 (LevelMap.SetPaths).
    /// </summary>
    public enum ObjectTypes
    {
        OT_Square = 1,
        OT_World = 3,
        OT_Tree = 5
    }
}
