/*
 * A global registry of audio clips keyed by short names, filled once from Resources by Init. Other
 * code plays sounds by key, for example ShopController uses Sounds["click"]. Init must run exactly
 * once, because Dictionary.Add throws on a key that already exists. A clip missing from Resources
 * is stored as a null value under its key rather than raising an error, so the failure only
 * appears when that sound is played. Looking up a key that was never added throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

using Fenledex.DefendersOfTheForest;

public class SoundPlayer {
	public static Dictionary<string, AudioClip> Sounds = new Dictionary<string, AudioClip>();
	
	public static void Init () {
		Sounds.Add("enemy_hit00", Resources.Load("Audio/Effects/Enemies/hit00") as AudioClip);
		Sounds.Add("baseEntered_Saw", Resources.Load("Audio/Effects/Enemies/baseEntered_Saw") as AudioClip);
		Sounds.Add("baseEntered_Axe", Resources.Load("Audio/Effects/Enemies/baseEntered_Axe") as AudioClip);
		Sounds.Add("baseEntered_Chainsaw", Resources.Load("Audio/Effects/Enemies/baseEntered_Chainsaw") as AudioClip);
		
		Sounds.Add("bear_attack00", Resources.Load("Audio/Effects/Units/bear00") as AudioClip);
		Sounds.Add("wave_begin", Resources.Load("Audio/Effects/Waves/waveBegin") as AudioClip);

		Sounds.Add("menuslide", Resources.Load("Audio/Music/menuslide") as AudioClip);
		Sounds.Add("click", Resources.Load("Audio/Music/click") as AudioClip);
		
		// Unit Sounds
		Sounds.Add("beeAttack", Resources.Load("Audio/Effects/Units/bee") as AudioClip);
		Sounds.Add("eagleAttack", Resources.Load("Audio/Effects/Units/eagle") as AudioClip);
		Sounds.Add("monkeyAttack", Resources.Load("Audio/Effects/Units/monkey") as AudioClip);
		
		// Music
		Sounds.Add("inGameMusic0", Resources.Load("Audio/Music/game_music_0") as AudioClip);
		Sounds.Add("inGameMusic1", Resources.Load("Audio/Music/game_music_1") as AudioClip);
		Sounds.Add("inGameMusic2", Resources.Load("Audio/Music/game_music_2") as AudioClip);
		
		Sounds.Add("hope", Resources.Load("Audio/Effects/General/hope00") as AudioClip);
		Sounds.Add("seed", Resources.Load("Audio/Effects/General/seed") as AudioClip);
		Sounds.Add("coin", Resources.Load("Audio/Effects/General/coin01") as AudioClip);
		Sounds.Add("plantseed", Resources.Load("Audio/Effects/General/plantseed") as AudioClip);
		
		Sounds.Add("levelFinished", Resources.Load("Audio/Effects/General/levelFinished") as AudioClip);
		
		Sounds.Add("gameOvar", Resources.Load("Audio/Effects/General/gameOvar") as AudioClip);
	}
}
