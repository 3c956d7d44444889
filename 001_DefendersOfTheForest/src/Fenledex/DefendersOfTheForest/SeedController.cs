using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
    /// <summary>
    /// A seed produced by a tree. It rises 0.1 units per frame and is picked up after 1.5 seconds,
    /// crediting its tree.
    /// </summary>
    public class SeedController : MonoBehaviour
    {
        private TreeController tree;

        public TreeController Tree
        {
            get { return tree; }
            set { tree = value; }
        }

        void Start()
        {
            Invoke("PickUp", 1.5f);
        }

        void Update()
        {
            Vector3 tempPos = transform.position;
            tempPos.y += 0.1f;
            transform.position = tempPos;
        }

        private void PickUp()
        {
            tree.SeedPickedUp();
            Destroy(gameObject);
        }
    }
}
