using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
    /// <summary>
    /// A coin dropped by an enemy. It is picked up after 1.5 seconds, crediting one coin.
    /// </summary>
    public class CoinController : MonoBehaviour
    {
        void Start()
        {
            Invoke("PickUp", 1.5f);
        }

        private void PickUp()
        {
            GameObject.Find("Game").GetComponent<GameController>().PickUpCoins(1);
            Destroy(gameObject);
        }
    }
}
