using UnityEngine;

public class WallMarkerColor : MonoBehaviour
{
}
