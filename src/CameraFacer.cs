using UnityEngine;

public class CameraFacer : MonoBehaviour
{
    void Start() //Can be called to specifically make the object face the camera
    {
        Vector3 lookat = Quaternion.LookRotation(Camera.main.transform.position - transform.position).eulerAngles;

        // Keeps only the yaw, so the object turns about the vertical axis and stays upright.
        lookat.x = 0.0f;
        lookat.z = 0.0f;

        transform.eulerAngles = lookat;
    }
}
