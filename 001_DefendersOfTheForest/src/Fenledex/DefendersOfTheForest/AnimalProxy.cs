/*
 * Hands callers the first IUnit component attached to the same game object.
 */
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
	public class AnimalProxy : MonoBehaviour
	{

		void Start ()
		{
			
		}
		
		void Update ()
		{
		
		}
		
		public IUnit GetUnit()
		{
			return GetComponents(typeof(IUnit))[0] as IUnit;
		}
	}
	
}
