/*
 * Links two Player-tagged objects with a pair of spring joints once both have entered this
 * object's trigger. OnTriggerEnter stores the first player, then a second, different one. Only
 * that second entry calls CreateChainConnection, which gives each player a Rigidbody if it lacks
 * one and adds a SpringJoint on each that points at the other. OnDestroy removes both joints,
 * because they live on the players' objects and not on this one.
 */
using UnityEngine;

public class ChainMovement : MonoBehaviour
{
    public float springForce = 50f;   
    public float springDamper = 5f;   
    public float maxDistance = 5f;    

    private Transform player1;        
    private Transform player2;        

    private SpringJoint springJoint1; 
    private SpringJoint springJoint2; 

    /// <summary>
    /// The slots are never cleared, so re-entry by the first player and any entry after both are
    /// filled change nothing, and the chain is built at most once.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (player1 == null)
            {
                player1 = other.transform; 
            }
            else if (player2 == null && other.transform != player1)
            {
                player2 = other.transform;
                CreateChainConnection();   
            }
        }
    }

    void CreateChainConnection()
    {
        if (player1 != null && player2 != null)
        {
            if (player1.GetComponent<Rigidbody>() == null)
            {
                player1.gameObject.AddComponent<Rigidbody>(); 
            }

            if (player2.GetComponent<Rigidbody>() == null)
            {
                player2.gameObject.AddComponent<Rigidbody>(); 
            }

            // Both joints get identical settings, so each player is pulled toward the other in the
            // same way, and maxDistance sets the slack before the spring acts.
            springJoint1 = player1.gameObject.AddComponent<SpringJoint>();
            springJoint1.connectedBody = player2.GetComponent<Rigidbody>();
            springJoint1.spring = springForce;
            springJoint1.damper = springDamper;
            springJoint1.maxDistance = maxDistance;

            springJoint2 = player2.gameObject.AddComponent<SpringJoint>();
            springJoint2.connectedBody = player1.GetComponent<Rigidbody>();
            springJoint2.spring = springForce;
            springJoint2.damper = springDamper;
            springJoint2.maxDistance = maxDistance;
        }
    }

    void OnDestroy()
    {
        if (springJoint1 != null)
        {
            Destroy(springJoint1); 
        }
        if (springJoint2 != null)
        {
            Destroy(springJoint2); 
        }
    }
}
