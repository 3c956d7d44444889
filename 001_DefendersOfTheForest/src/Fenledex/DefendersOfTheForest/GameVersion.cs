/*
 * Reports the game version, a new 2.0.1 Version built on every read.
 */
using System;

namespace Fenledex.DefendersOfTheForest{
	public class GameVersion{
		public GameVersion(){}
		public static Version version{
			get{
				return new Version(2,0,1);
			}
		}
		
	}
}
