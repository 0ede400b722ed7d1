using UnityEngine;

public class TransformWASD : MonoBehaviour
{
}
