/*
 * Four enums name the byte codes stored in a level file: enemy kinds, enemy stats, unit kinds and
 * unit stats. Each starts with a BEGIN member at 0 and ends with an END member, so a stored byte
 * of 1 is the first real entry.
 */
namespace Fenledex.ImageTools
{
    public enum EnemyTypes
    {
        E_BEGIN,
        E_LumberJackWithAxe,
        E_LumberJackWithSaw,
        E_LumberJackWithChainSaw,
        E_LumberJackWithAxeAndHelmet,
        E_LumberJackWithSawAndHelmet,
        E_LumberJackWithChainSawAndHelmet,
        E_LumberJackWithDoubleSaw,
        E_WoodCutterMachine,
        E_END
    }

    public enum EnemyPropertyTypes
    {
        E_BEGIN,
        E_Armor,
        E_Damage,
        E_Hope,
        E_HP,
        E_Speed,
        E_END
    }


    public enum UnitPropertyTypes
    {
        UP_BEGIN,
        UP_ArmorPen,
        UP_AttackSpeed,
        UP_Cost,
        UP_Damage,
        UP_HP,
        UP_Range,
        UP_END
    }
    public enum UnitTypes
    {
        /// <summary>
        /// U_BEGIN is 0. The image generator leaves tiles of type 0 undrawn, along with the integer
        /// values of Eagle (3), Gorilla (4) and Monkey (5).
        /// </summary>
        U_BEGIN,
        U_Bear,
        U_BeeHive,
        U_Eagle,
        U_Gorilla,
        U_Monkey,
        U_Mother,
        U_Skunk,
        U_Snake,
        U_Tree,
        U_END
    }

}
