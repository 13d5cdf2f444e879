using UnityEngine;

/// <summary>
/// Called with the collision data of a physics contact.
/// </summary>
public delegate void CollisionEventDelegate(Collision collision);
