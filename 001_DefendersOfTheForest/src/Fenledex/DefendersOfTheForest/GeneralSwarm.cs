/*
 * Spins the object 5 degrees about its local Z axis every frame.
 */
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
	public class GeneralSwarm : MonoBehaviour
	{
		void Start ()
		{
		
		}
		

		void Update ()
		{
			transform.Rotate(0, 0, 5) ;
		}
	}
}
