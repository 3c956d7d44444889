/*
 * Declares unit kinds, their upgradable stats and the IUnit contract a defender exposes: read-only
 * stats, a settable target and tree, and hooks for range events, targeting, sleep, waking and
 * upgrades.
 */
using UnityEngine;

namespace Fenledex.DefendersOfTheForest{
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
}; 

public enum UnitTypes
{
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
};

public interface IUnit
{
	int CurrentUpgradeLevel
	{
		get;
	}

	DetectorController Detector
	{
		get;
	}

	float AttackSpeed
	{
		get;
	}

	int Damage
	{
		get;
	}

	float Range
	{
		get;
	}

	int ArmorPen
	{
		get;
	}

	/// <summary>
	/// Target is the only combat member with a setter, so code outside the unit can assign it
	/// directly.
	/// </summary>
	EnemyController Target
	{
		get;
		set;
	}

	UnitTypes UnitType
	{
		get;
	}
	
	bool IsIdle
	{
		get;
	}

	TreeController Tree
	{
		set;
		get;
	}
	
	Transform Transform
	{get;}

	void OnEnemyInRange(EnemyController enemy);
	
	void OnEnemyOutRange(EnemyController enemy);

	void PickTarget();

	void WakeUp();

	void Sleep();

	void Upgrade();

	void SetProperties();
}
}
