/*
 * Builds the game's persistent shared services from Resources prefabs and exposes them through
 * static members. Load is idempotent. It creates the root object first, then creates each missing
 * service and parents it under the root, so calling it again fills only the gaps. The camera moves
 * between scene anchors through PlaceCamera and returns to the root through ReturnCamera. Hide
 * forwards to the static Hide of each controller type.
 */
using AmplifyColor;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class StaticController : MonoBehaviour
{
    /// <summary>
    /// This is the root object. The other services are parented under it and rely on it to survive
    /// scene loads.
    /// </summary>
    private static StaticController _instantiate;

    public static Camera Camera { get; private set; }
    public static AmplifyColorEffect CameraColorCorrection { get; private set; }
    public static BlurOptimized CameraBlur { get; private set; }

    public static ExplosionController ExplosionController;
    public static BulletController BulletController;
    public static CollectableItemsController CollectableItemsController;

    public static LoadLevel LoadLevel;

    //load
    public static void Load()
    {
        //intantiate
        if (_instantiate == null)
        {
            // The root must exist before any later step parents a service to
            // _instantiate.transform.
            _instantiate = (Instantiate(Resources.Load("Prefab/Game/StaticController")) as GameObject)
                .GetComponent<StaticController>();

            // Children of this root go with it, so every service parented below also survives
            // scene changes.
            DontDestroyOnLoad(_instantiate.gameObject);
        }

        //load level
        if (LoadLevel == null)
        {
            LoadLevel = (Instantiate(Resources.Load("Prefab/LoadLevel")) as GameObject).GetComponent<LoadLevel>();
            LoadLevel.transform.parent = _instantiate.transform;
        }

        //place camera
        if (Camera == null)
        {
            Camera = (Instantiate(Resources.Load("Prefab/Camera")) as GameObject).GetComponent<Camera>();

            CameraColorCorrection = Camera.GetComponent<AmplifyColorEffect>();
            CameraBlur = Camera.GetComponent<BlurOptimized>();

            // A new camera starts under the root with FOV 75 and blur off.
            ReturnCamera();
        }

        //explosion controller
        if (ExplosionController == null)
        {
            ExplosionController = (Instantiate(Resources.Load("Prefab/Game/ExplosionController")) as GameObject).GetComponent<ExplosionController>();
            ExplosionController.transform.parent = _instantiate.transform;

            ExplosionController.Load();
        }

        //bullet controller
        if (BulletController == null)
        {
            BulletController = (Instantiate(Resources.Load("Prefab/Game/BulletController")) as GameObject).GetComponent<BulletController>();
            BulletController.transform.parent = _instantiate.transform;

            BulletController.Load();
        }

        //collectable items controller
        if (CollectableItemsController == null)
        {
            CollectableItemsController = (Instantiate(Resources.Load("Prefab/Game/CollectableItemsController")) as GameObject).GetComponent<CollectableItemsController>();
            CollectableItemsController.transform.parent = _instantiate.transform;

            CollectableItemsController.Load();
        }
    }//

    //return camera
    public static void ReturnCamera()
    {
        // Reparenting under the persistent root keeps the camera alive if the anchor it was placed
        // on is destroyed.
        Camera.transform.parent = _instantiate.transform;
        // This resets the field of view to 75. PlaceCamera does not change it.
        Camera.fieldOfView = 75;

        if (CameraBlur != null)
        {
            CameraBlur.blurSize = 0;
            CameraBlur.enabled = false;
        }
    }//

    //place camera
    public static void PlaceCamera(Transform position, Texture2D colorCorrect = null)
    {
        if (CameraBlur != null)
        {
            CameraBlur.blurSize = 0;
            CameraBlur.enabled = false;
        }

        Transform cameraTransform = Camera.transform;

        // Local position and rotation are zeroed, so the camera takes the anchor's exact pose.
        cameraTransform.parent = position;
        cameraTransform.localPosition = Vector3.zero;
        cameraTransform.localEulerAngles = Vector3.zero;

        Camera.gameObject.SetActive(true);

        SetColorCorrection(colorCorrect);
    }//

    //set color correction
    private static void SetColorCorrection(Texture2D colorCorrect)
    {
        // Passing null clears the LUT instead of keeping the previous scene's grading.
        if (colorCorrect == null)
        {
            CameraColorCorrection.LutTexture = null;

            return;
        }
	
        CameraColorCorrection.LutTexture = colorCorrect;
    }//

    //hide
    public static void Hide()
    {
        // Inside this class the plain names refer to the static fields, so global:: is needed to
        // call the static Hide on the types themselves.
        global::ExplosionController.Hide();
        global::BulletController.Hide();
        global::CollectableItemsController.Hide();
    }//
}//
