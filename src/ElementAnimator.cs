using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Fades an element in and out over a short time, on unscaled time so it also plays while the game is stopped.
/// </summary>
public class ElementAnimator : MonoBehaviour
{
    private const float Duration = 0.25f;

    public Action OnShow;
    public Action OnHide;

    private CanvasGroup _group;

    private CanvasGroup Group
    {
        get
        {
            if (_group == null)
                _group = gameObject.AddComponent<CanvasGroup>();
            return _group;
        }
    }

    public void Init(bool shown)
    {
        Group.alpha = shown ? 1 : 0;
        gameObject.SetActive(shown);
    }

    public void Show()
    {
        DOTween.Kill(Group);
        gameObject.SetActive(true);
        Group.DOFade(1, Duration).SetUpdate(true).OnComplete(() => OnShow?.Invoke());
    }

    public void Hide(Action onHidden = null)
    {
        DOTween.Kill(Group);
        Group.DOFade(0, Duration).SetUpdate(true).OnComplete(() =>
        {
            gameObject.SetActive(false);
            OnHide?.Invoke();
            onHidden?.Invoke();
        });
    }

    public void InstantHide()
    {
        DOTween.Kill(Group);
        Group.alpha = 0;
        gameObject.SetActive(false);
    }
}
