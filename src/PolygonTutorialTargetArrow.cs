/*
 * Follows a target's world position with a UI arrow that fades and slides in on Show and fades out
 * on Hide. Init must run first, because it records the arrow's starting look as the shown pose and
 * derives the hidden pose from it. Show and Hide share one DOTween sequence, and each kills the
 * previous one before building its own. FixedUpdate hides the arrow once its target becomes
 * inactive.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PolygonTutorialTargetArrow : MonoBehaviour
{
    public Image Image;

    private Sequence _showSequence;
    private Transform _target;

    private Vector3 _showPosition;
    private Vector3 _hidePosition;

    private Color _showColor;
    private Color _hideColor;

    private bool _show;

    //init
    public void Init()
    {
        //position
        _showPosition = Image.transform.localPosition;
        _hidePosition = Image.transform.localPosition;
        // The hidden pose sits 40 units lower in local y, so Show slides the arrow up while it
        // fades in.
        _hidePosition.y -= 40;

        //color
        _showColor = Image.color;
        _hideColor = Image.color;
        _hideColor.a = 0;

        Image.color = _hideColor;
        Image.transform.localPosition = _hidePosition;

        gameObject.SetActive(false);
        _show = false;
    }//

    //show
    public void Show(Transform target)
    {
        _target = target;

        // Killing the running sequence stops an unfinished Hide fade from deactivating the object
        // after this Show has begun.
        if (_showSequence != null)
            _showSequence.Kill();
        _showSequence = DOTween.Sequence();

        Image.color = _hideColor;
        Image.transform.localPosition = _hidePosition;

        // Join makes the fade and the move run together, both over one second.
        _showSequence.Append(Image.DOColor(_showColor, 1));
        _showSequence.Join(Image.transform.DOLocalMove(_showPosition, 1));

        gameObject.SetActive(true);
        _showSequence.Play();

        _show = true;
    }//

    //hide
    public void Hide()
    {
        if (_showSequence != null)
            _showSequence.Kill();
        // An already inactive arrow has nothing to fade. It returns before _show is cleared.
        if (gameObject.activeSelf == false)
            return;

        _showSequence = DOTween.Sequence();

        _showSequence.Append(Image.DOColor(_hideColor, 0.3f));

        // Hide only fades the colour and leaves the position where it is. Show resets the position
        // to the hidden pose before it tweens.
        _showSequence.OnComplete(()=>
        {
            gameObject.SetActive(false);
        });
        _showSequence.Play();

        _show = false;
    }//

    //fixed update
    private void FixedUpdate()
    {
        if(_target==null) return;

        transform.position = _target.position;

        // Hide clears _show, so a target that stays inactive triggers only one fade and does not
        // restart it every step.
        if(_show&&_target.gameObject.activeInHierarchy==false)
            Hide();
    }//
}//
