using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
    /// <summary>
    /// A thrown bullet: flies to its target's body and hits it with the thrower's damage and armour
    /// penetration, then removes itself; it also goes when the target is gone or dead.
    /// </summary>
    public class BulletController : MonoBehaviour
    {
        private EnemyController target;
        private int damage;
        private int armorPen;
        private float speed = 60f;

        public void SetInfo(EnemyController sTarget, IUnit thrower)
        {
            target = sTarget;
            damage = thrower.Damage;
            armorPen = thrower.ArmorPen;
        }

        void Update()
        {
            if (!target || target.IsDead)
            {
                Destroy(gameObject);
                return;
            }

            transform.position = Vector3.MoveTowards(transform.position, target.BodyCenter, Time.deltaTime * speed);
            if (transform.position == target.BodyCenter)
            {
                target.GetHit(damage, armorPen);
                Destroy(gameObject);
            }
        }
    }
}
