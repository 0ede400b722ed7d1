/*
 * Copies the assigned transform's world position onto this object each physics step, skipping when
 * none is set.
 */
using UnityEngine;

public class FollowPos : MonoBehaviour
{
    public Transform pos;
    
    void Start()
    {

    }

    
    void Update()
    {

    }
    void FixedUpdate()
    {
        if (pos != null)
        {
            transform.position = pos.position;
        }
    }
}
