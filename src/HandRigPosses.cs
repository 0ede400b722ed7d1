/*
 * Only stores left and right hand transforms; it has no logic of its own.
 */
using UnityEngine;


public class HandRigPosses : MonoBehaviour
{
    public Transform leftHandPos;
    public Transform rightHandPos;
}
