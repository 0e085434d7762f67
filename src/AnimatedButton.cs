using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button that can be held pressed, as a selected tab is.
/// </summary>
public class AnimatedButton : Button
{
    private Color _releasedColor = Color.white;

    public void Init()
    {
        if (targetGraphic != null)
            _releasedColor = targetGraphic.color;
    }

    public void SetPress()
    {
        if (targetGraphic != null)
            targetGraphic.color = _releasedColor * 0.7f;
    }

    public void SetRelease()
    {
        if (targetGraphic != null)
            targetGraphic.color = _releasedColor;
    }
}
