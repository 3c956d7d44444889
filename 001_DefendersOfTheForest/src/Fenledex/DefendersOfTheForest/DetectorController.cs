/*
 * Tracks which enemies are inside a trigger volume around one unit and tells that unit when they
 * enter or leave. Entering enemies are keyed by ID and subscribed to their DeathEvent, so a death
 * and a trigger exit both go through HandleEnemyDeathEvent. The renderer turns red while any enemy
 * is tracked, and the unit is sent to Sleep when the last one goes. SetUnit must be called first:
 * while no unit is set, triggers are ignored. The unit asks GetNextEnemy or GetClosestEnemy for a
 * target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenledex.DefendersOfTheForest
{
    public class DetectorController : MonoBehaviour
    {
        private IUnit animal;
        /// <summary>
        /// Keyed by EnemyController.ID. The manager sets that to wave*1000+index, so keys stay
        /// unique within a wave of fewer than 1000 enemies.
        /// </summary>
        public Dictionary<int, EnemyController> ObjectsInArea;
        private float range;
        private Color orgColor,alertColor;
        /// <summary>
        /// Holds the enemy that entered most recently, not the closest one. GetNextEnemy keeps
        /// returning it while it lives.
        /// </summary>
        private EnemyController lastEnemy;
        
        void Start()
        {
            ObjectsInArea = new Dictionary<int, EnemyController>();
            orgColor = new Color(1, 1, 1, 0.25f);
            alertColor = new Color(1, 0.0f, 0.0f, 0.25f);
        }

        void Update()
        {
        }

        private void OnTriggerEnter(Collider other)
        {
            // Triggers are skipped before SetUnit. An enemy already inside the volume at that
            // moment is not added until it leaves and comes back.
            if (other.tag == "enemy" && animal!=null)
            {
                EnemyController enemy=other.GetComponent<EnemyController>();
                enemy.DeathEvent += new EnemyController.EnemyEventHandler(HandleEnemyDeathEvent);
                // Dictionary.Add throws on a duplicate key, so an enemy must exit or die before
                // the same ID can be added again.
                ObjectsInArea.Add(enemy.ID, enemy);
                animal.OnEnemyInRange(enemy);
                lastEnemy = enemy;
            }

            // This check sits outside the tag test, so any collider entering re-applies the alert
            // colour while the dictionary is non-empty.
            if (ObjectsInArea.Count > 0)
            {
                renderer.material.color = alertColor;
            }
        }

        /// <summary>
        /// Serves both death and trigger exit. It unsubscribes first, so a later death of an enemy
        /// that already left cannot fire this handler again.
        /// </summary>
        private void HandleEnemyDeathEvent(EnemyController sender)
        {
            if (lastEnemy == sender)
            {
                lastEnemy = null;
            }
            // Delegates compare equal by target and method, so removing a freshly built delegate
            // detaches the one added in OnTriggerEnter.
            sender.DeathEvent -= new EnemyController.EnemyEventHandler(HandleEnemyDeathEvent);
            RemoveObject(sender);
            // This runs after RemoveObject, so when the last enemy leaves, the unit gets Sleep
            // before OnEnemyOutRange.
            animal.OnEnemyOutRange(sender);
        }

        private void RemoveObject(EnemyController enemy)
        {
            // Removing a missing key just returns false, so a second exit or death for the same
            // enemy is harmless here.
            ObjectsInArea.Remove(enemy.ID);
            if (ObjectsInArea.Count == 0)
            {
                renderer.material.color = orgColor;
                animal.Sleep();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.tag == "enemy" && animal!=null)
            {
                EnemyController enemy = other.gameObject.GetComponent<EnemyController>();
                HandleEnemyDeathEvent(enemy);
            }
        }

        /// <summary>
        /// Only prunes destroyed or dead entries. It does not unsubscribe, recolour, or notify the
        /// unit.
        /// </summary>
        public void Clear()
        {
            // Keys are collected first because removing from a Dictionary while enumerating it
            // throws.
            List<int> objectsToRemove = new List<int>();

            foreach (int key in ObjectsInArea.Keys)
            {
                EnemyController obj = ObjectsInArea[key];
                if (obj == null)
                    objectsToRemove.Add(key);
                else
                if (obj.IsDead)
                    objectsToRemove.Add(key);
            }

            foreach (int removekey in objectsToRemove)
            {
                ObjectsInArea.Remove(removekey);
            }
        }

        public EnemyController GetClosestEnemy()
        {
            EnemyController closestEnemy = null;
            // The start value works as the upper limit: an enemy 999999 or more units away is
            // never chosen. If no live enemy is found, the method returns null.
            float distance = 999999;

            foreach (EnemyController enemy in ObjectsInArea.Values)
            {
                // Unity's overloaded null check also catches enemies whose GameObject was
                // destroyed but whose entry stayed behind.
                if (enemy != null && !enemy.IsDead)
                {
                    float curDist = Distance(enemy);
                    if (curDist < distance)
                    {
                        closestEnemy = enemy;
                        distance = curDist;
                    }
                }

            }

            return closestEnemy;
        }

        public EnemyController GetNextEnemy()
        {
            // is last enemy still alive?
            if (lastEnemy && (!lastEnemy.IsDead))
            {
                return lastEnemy;
            }
            else
            {
                // No. Find new closest
                return GetClosestEnemy();
            }
        }

        private float Distance(EnemyController enemy)
        {
            // The distance is measured from the unit's transform, not from this detector's.
            return (animal.Transform.position - enemy.transform.position).magnitude;
        }

        public void SetUnit(IUnit unit)
        {
            animal = unit;
           
            range = (animal!=null) ? animal.Range : 0;
           
            // The scale grows linearly with range. For example, range 2 gives 1 + 2*2 = 5 on every
            // axis, and a null unit gives scale 1.
            transform.localScale = Vector3.one * (1 + 2 * range);
        }
    }
}
