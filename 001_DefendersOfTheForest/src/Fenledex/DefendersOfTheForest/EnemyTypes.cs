/*
 * Enemy kinds and their tunable stats. E_BEGIN and E_END sit around each list's named entries, so
 * E_Armor is 1 and E_END is 6.
 */
using UnityEngine;

namespace Fenledex.DefendersOfTheForest{
public enum EnemyPropertyTypes
{
	E_BEGIN,
	E_Armor,
	E_Damage,
	E_Hope,
	E_HP,
	E_Speed,
	E_END
};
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
};
}
