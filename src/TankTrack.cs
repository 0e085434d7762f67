using UnityEngine;

/// <summary>
/// One track: its texture scrolls by the value it is moved by each physics step.
/// </summary>
public class TankTrack : MonoBehaviour
{
    public Material Material;

    /// <summary>
    /// The track takes its own copy of the material, so tanks sharing a prefab scroll apart.
    /// </summary>
    public void Init()
    {
        Material = new Material(Material) { mainTextureOffset = Vector2.zero };
    }

    public void TrackMove(float value)
    {
        Material.mainTextureOffset += new Vector2(0, value * Time.fixedDeltaTime);
    }
}
