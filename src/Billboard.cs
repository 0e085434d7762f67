using UnityEngine;

/// <summary>
/// Rotate object facing the camera.
/// This script could be loaded in RUNTIME.
/// <para> - Could be Execute in EDIT mode</para>
/// </summary>
[ExecuteInEditMode]
public class Billboard : MonoBehaviour
{
    private void LateUpdate()
    {
        // Copies the camera's facing rather than pointing at its position; needs a camera tagged
        // MainCamera.
        transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward,
            Camera.main.transform.rotation * Vector3.up);
    }

}
