using UnityEngine;

public class ThirdPersonCameraController : MonoBehaviour
{
}
