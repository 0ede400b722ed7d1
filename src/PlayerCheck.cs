/*
 * Keeps a public check flag and disables itself in Awake and again in Start.
 */
using UnityEngine;

public class PlayerCheck : MonoBehaviour
{
    public bool check;

    private void Awake()
    {
        enabled = false;
    }

    private void Start()
    {
        enabled = false;
    }

    private void Update()
    {
    }
}
