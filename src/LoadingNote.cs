/*
 * Lazily loaded singleton holding the note strings from the LoadingNote resource.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/LoadingNote", menuName = "GameConfigs/Base/LoadingNote", order = 1)]
public class LoadingNote : ScriptableObject
{
    public string[] Notes;

    public static LoadingNote Instant
    {
        get
        {
            if (_instant == null)
                _instant = Resources.Load<LoadingNote>("LoadingNote");
            return _instant;
        }
    }

    private static LoadingNote _instant;
}
