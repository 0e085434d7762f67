using UnityEngine;

/// <summary>
/// The player's move arrow on the ground: it lies along a direction and its tip bone bends toward where the
/// tank goes, as far as that vector is long.
/// </summary>
public class BoneArrow : MonoBehaviour
{
    public Transform Bone;

    public void Show(Vector3 position, Vector3 direction, Vector3 bend, bool show)
    {
        gameObject.SetActive(show);
        transform.position = position;
        transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
        if (bend.sqrMagnitude > 0)
        {
            Bone.rotation = Quaternion.LookRotation(bend, Vector3.up);
            Bone.localScale = Vector3.one * bend.magnitude;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
