using UnityEngine;

public class WindFloat : MonoBehaviour
{
}
