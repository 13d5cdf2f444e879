/*
 * A magnet that keeps all BaseMagnet behaviour and adds no movement.
 */
using UnityEngine;

public class FixedMagnet : BaseMagnet {

}
