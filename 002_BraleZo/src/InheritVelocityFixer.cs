/*
 * Declares a MonoBehaviour component class with no members of its own.
 */
using UnityEngine;

class InheritVelocityFixer : MonoBehaviour {
}
