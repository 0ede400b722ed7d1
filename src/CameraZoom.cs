using UnityEngine;

public class CameraZoom : MonoBehaviour
{
    private Camera mainCamera;
    private float zoomFOV = 50f; // Adjust this value to set the desired zoomed-in FOV
    private float defaultFOV = 90f; // Adjust this value to set the desired default FOV
    private float zoomSpeed = 10f; // Adjust this value to control the zoom animation speed
    private bool isZooming;
    // Start is called before the first frame update
    void Start()
    {
        if (mainCamera == null)
        {
            // If mainCamera is not assigned, try to get it from the current GameObject
            mainCamera = GetComponent<Camera>();
        }

        // Set the initial FOV to the default value
        mainCamera.fieldOfView = defaultFOV;
    }

    // Update is called once per frame
    void Update()
    {
        // Zoom when holding the right mouse button
        if (Input.GetMouseButton(1))
        {
            isZooming = true;
        }
        else
        {
            isZooming = false;
        }

        // Adjust FOV with animation when zooming in or out
        if (isZooming)
        {
            // Lerp gives an eased approach that never quite arrives. At 60 fps t is about 0.17, so
            // the first frame moves 90 toward 50 by about 6.7, to 83.3. Frames of 0.1 s or longer
            // clamp t to 1 and snap.
            mainCamera.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, zoomFOV, Time.deltaTime * zoomSpeed);
        }
        else
        {
            mainCamera.fieldOfView = Mathf.Lerp(mainCamera.fieldOfView, defaultFOV, Time.deltaTime * zoomSpeed);
        }
    }
    

}
