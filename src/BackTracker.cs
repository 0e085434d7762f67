/*
 * When Escape (the Android back key) is released, raises the static OnBackClick event and also
 * sends an OnBackClick message to this GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BackTracker : MonoBehaviour
{
    public static event Action OnBackClick;
    // Di-klik Tombol kembali (Android)
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (OnBackClick != null)
                OnBackClick();

            SendMessage("OnBackClick");
        }
    }
}
