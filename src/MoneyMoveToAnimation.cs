/*
 * Flies resource icons across the screen using a fixed set of Image objects, taking the next one
 * from a ListIterator for each icon. The static entry points use one shared instance: the
 * component found in the scene, or else one created from a Resources prefab; OnDestroy clears it.
 * MoveTo tweens a single icon with DOTween, moving it while shrinking it to zero over half a
 * second. ExplosionTo scatters several icons with random velocities and steers them to the target
 * in a coroutine, calling onComplete only after every icon has arrived.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MoneyMoveToAnimation : MonoBehaviour
{
    public List<Image> Images;

    private int _current;
    /// <summary>
    /// Supplies the Image that each new icon animation uses.
    /// </summary>
    private ListIterator<Image> _imageIterator;

    /// <summary>
    /// Cleared in OnDestroy, so the next static call looks up or creates an instance again.
    /// </summary>
    private static MoneyMoveToAnimation _instantiate = null;

    private void Awake()
    {
        // Any instance that wakes becomes the static one used by the static helpers, with its own iterator.
        _instantiate = this;
        _imageIterator = new ListIterator<Image>(Images);
    }

    public static void MoveToStatic(PlayerInfo.Param itemType, Vector3 from, Vector3 to, System.Action onComplete = null)
    {
        if (_instantiate == null)
        {
            GenerateWindow();
        }
        _instantiate.MoveTo(itemType, from, to, onComplete);
    }

    public void MoveTo(PlayerInfo.Param itemType, Vector3 from, Vector3 to, System.Action onComplete = null)
    {
        // Each icon has its sprite, position and scale reset here, because the Image may have been
        // used by an earlier animation.
        Image target = _imageIterator.next;
       
        target.sprite = PlayerInfo.ParamIcon[itemType];
        target.transform.position = from;
        target.transform.localScale = Vector3.one;
        target.gameObject.SetActive(true);

        Sequence sequence = DOTween.Sequence();
        sequence.Append(target.transform.DOMove(to, 0.5f));
        sequence.Join(target.transform.DOScale(0, 0.5f));
        // With SetUpdate(true) the sequence runs on unscaled time, so it still plays while
        // Time.timeScale is 0.
        sequence.SetUpdate(true);

        // In both branches the image is hidden when the sequence ends; the caller's action runs
        // after the hide.
        if (onComplete != null)
        {
            sequence.OnComplete(() =>
            {
                target.gameObject.SetActive(false);
                onComplete.Invoke();
            });
        }
        else
        {
            sequence.OnComplete(() =>
            {
                target.gameObject.SetActive(false);
            });
        }
        sequence.Play();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private static void GenerateWindow()
    {
        // The hidden images are set up only when the prefab is created here; a scene instance found
        // here keeps its own state.
        _instantiate = FindObjectOfType<MoneyMoveToAnimation>();
        if (_instantiate == null)
        {
            GameObject screenPrefab = Instantiate(Resources.Load("Prefab/MoneyMoveToAnimation") as GameObject);
            // The search includes inactive children, so the component is found even if its object
            // starts disabled.
            _instantiate = screenPrefab.GetComponentInChildren<MoneyMoveToAnimation>(true);
            // The iterator is created here as well as in Awake, so it exists even if Awake has not
            // run on a component that started inactive.
            _instantiate._imageIterator = new ListIterator<Image>(_instantiate.Images);
            for (int i = 0; i < _instantiate.Images.Count; i++)
            {
                _instantiate.Images[i].gameObject.SetActive(false);
            }
            _instantiate.gameObject.SetActive(true);
        }
    }

    public static void ExplosionToStatic(PlayerInfo.Param itemType, int count, Vector3 from, Vector3 to, System.Action onComplete = null)
    {
        if (_instantiate == null)
        {
            GenerateWindow();
        }

        _instantiate.ExplosionTo(itemType, count, from, to, onComplete);
    }

    public void ExplosionTo(PlayerInfo.Param itemType, int count, Vector3 from, Vector3 to, System.Action onComplete = null)
    {
        List<ExplosionImage> generatedItems = new List<ExplosionImage>();
        // With a count of zero the coroutine still waits one frame and then calls onComplete.
        for (int i = 0; i < count; i++)
        {
            Image target = _imageIterator.next;
            target.sprite = PlayerInfo.ParamIcon[itemType];
            // Each icon starts with a random velocity of up to 300 units per second on each axis;
            // its maximum size is 0.25 to 0.5, its start size 0 to 0.25, and the acceleration is
            // 200.
            Vector3 startVelocity = new Vector3(Random.Range(-300f, 300f), Random.Range(-300f, 300f), 0);

            ExplosionImage item = new ExplosionImage();
            item.Show(target, Random.Range(0.25f, 0.5f), Random.Range(0f, 0.25f), startVelocity, from, to, 200);

            generatedItems.Add(item);
        }

        // The coroutine runs on this component, so disabling or destroying it stops the flight
        // before onComplete is called.
        StartCoroutine(ExplosionCoroutine(generatedItems, onComplete));
    }

    /// <summary>
    /// Steps all icons each frame with unscaled time until none is still moving, then calls onComplete.
    /// </summary>
    private IEnumerator ExplosionCoroutine(List<ExplosionImage> items, System.Action onComplete)
    {
        WaitForEndOfFrame delay = new WaitForEndOfFrame();
        bool active = true;
        while (active)
        {
            yield return delay;
            active = false;
            // Unscaled time is used, as in MoveTo, so the icons keep moving while the game is
            // paused by timeScale.
            float deltaTime = Time.unscaledDeltaTime;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Move(deltaTime))
                {
                    active = true;
                }
            }
            
        }
        onComplete?.Invoke();
    }

    private void OnDestroy()
    {
        _instantiate = null;
    }

    /// <summary>
    /// Holds the flight state of one scattered icon; Move is called once per frame and returns
    /// false once the icon has arrived.
    /// </summary>
    private class ExplosionImage
    {
        private Image image;
        private float maxSize;

        private Vector3 velocity;

        private Vector3 targetPoint;
        private float acceleration;

        bool active;

        public void Show(Image image, float maxSize, float startSize, Vector3 startVelocity, Vector3 startPosition, Vector3 endPosition, float acceleration)
        {
            this.image = image;
            this.maxSize = maxSize;
            this.image.transform.localScale = new Vector3(startSize, startSize, startSize);
            velocity = startVelocity;
            this.image.transform.position = startPosition;
            targetPoint = endPosition;
            this.acceleration = acceleration;
            this.image.gameObject.SetActive(true);

            active = true;
        }

        public bool Move(float deltaTime)
        {
            if (!active)
            {
                return false;
            }

            Vector3 torwad = (targetPoint - image.transform.position);
            float distance = torwad.magnitude;
            float speed = velocity.magnitude;
            // The icon has arrived when the target is within one frame's travel: at speed 400 and
            // a delta of 0.02 the step is 8, so a distance of 8 or less hides it.
            if (distance <= speed * deltaTime)
            {
                Hide();
                return false;
            }
            else if (distance <= speed * deltaTime * 10)
            {
                Vector3 sizeDecrease = image.transform.localScale;
                float sizeDelta = maxSize * deltaTime * 5;
                sizeDecrease.x -= sizeDelta;

                if (sizeDecrease.x < 0)
                {
                    sizeDecrease.x = 0;
                }
                sizeDecrease.z = sizeDecrease.y = sizeDecrease.x;
                image.transform.localScale = sizeDecrease;
            }
            else if (image.transform.localScale.x < maxSize)
            {
                Vector3 sizeIncrease = image.transform.localScale;
                float sizeDelta = maxSize * deltaTime * 5;
                sizeIncrease.x += sizeDelta;
                if (sizeIncrease.x > maxSize)
                {
                    sizeIncrease.x = maxSize;
                }
                sizeIncrease.z = sizeIncrease.y = sizeIncrease.x;
                image.transform.localScale = sizeIncrease;
            }

            // The dot product runs from -1 to 1, so the factor (dot*0.5-0.5) runs from -1 to 0. An
            // icon heading straight at the target is not braked, and one heading directly away
            // loses up to 20 times the acceleration per second: 200 × 0.02 × 20 = 80 speed in one
            // frame.
            velocity += velocity.normalized * acceleration * deltaTime * (Vector3.Dot(torwad.normalized, velocity.normalized) * 0.5f - 0.5f) * 20;

            // After braking, the velocity is pulled toward the target by the full acceleration, so
            // the flight curves toward the target point.
            velocity += torwad.normalized * acceleration * deltaTime;

            image.transform.position += velocity * deltaTime;

            return true;
        }

        private void Hide()
        {
            // Marking the icon inactive makes every later Move call return false at once, so the
            // coroutine can finish.
            image.gameObject.SetActive(false);
            active = false;
        }
    }
}
