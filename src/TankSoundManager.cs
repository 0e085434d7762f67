using UnityEngine;

/// <summary>
/// The engine sound: it runs while the tank lives, its pitch rising with the move input.
/// </summary>
public class TankSoundManager : MonoBehaviour
{
    public AudioSource EngineSound;

    public void Init()
    {
        EngineSound.Play();
    }

    public void TurnOff()
    {
        EngineSound.Stop();
    }

    public void Refresh(Vector2 moveDirection)
    {
        EngineSound.pitch = 1 + 0.5f * moveDirection.magnitude;
    }
}
