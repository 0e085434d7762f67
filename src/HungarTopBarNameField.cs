/*
 * Shows the player's name, a premium status line with the time left, and an online dot. Awake
 * colours the dot from the current ping state and subscribes to DataBasePing.OnCheck; OnDestroy
 * removes that listener. Update re-runs RefreshTime about once a second on unscaled time.
 * RefreshTime calls Refresh(bool) only when the premium state flips, and premiumActive tracks
 * which look is currently applied.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HungarTopBarNameField : MonoBehaviour
{
    [SerializeField]
    private NameTextField name;
    [SerializeField]
    private GameObject crown;
    [SerializeField]
    private Text premiumStatusText;
    [SerializeField]
    private Color nameNormalColor;
    [SerializeField]
    private Color statusNormalColor;
    [SerializeField]
    private Color premiumColor;
    [SerializeField]
    private GameObject shopButton;
    [SerializeField]
    private Color onlineStatusColor;
    [SerializeField]
    private Color offlineStatusColor;
    [SerializeField]
    private Image onlineStatus;

    /// <summary>
    /// Starts false, so the first premium check with time left switches on the crown and the
    /// premium colours.
    /// </summary>
    private bool premiumActive;
    private float refreshTimer;

    public void Refresh()
    {
        name.text = StaticData.PlayerParams.Name;
        RefreshTime();
    }

    private void Refresh(bool active)
    {
        if (active)
        {
            if (!premiumActive)
            {
                crown.SetActive(true);
                name.TextComponent.color = premiumColor;
                premiumStatusText.color = premiumColor;
                premiumActive = true;
            }
        }
        else
        {
            if (premiumActive)
            {
                crown.SetActive(false);
                name.TextComponent.color = nameNormalColor;
                premiumStatusText.color = statusNormalColor;
                premiumActive = false;
            }
        }
    }

    /// <summary>
    /// With 1.2 days left the line reads 2 days, with 5 hours 7 minutes it reads 5:07, and with 4
    /// minutes 9 seconds it reads 4:09. At zero or below it shows the not_active text.
    /// </summary>
    private void RefreshTime()
    {
        var premTime = StaticData.PremiumTime;
        string time;
        if (premTime.TotalSeconds > 0)
        {
            if (!premiumActive)
            {
                Refresh(true);
            }

            time = Localizator.s("premium") + " ";
            
            if (premTime.TotalDays >= 1)
            {
                // Ceiling rounds up, so the singular day label appears only when exactly one whole
                // day remains; 1.01 days already shows 2 days.
                int days = (int)Math.Ceiling(premTime.TotalDays);
                time += days + " ";
                if (days == 1)
                {
                    time += Localizator.s("day");
                }
                else
                {
                    time += Localizator.s("days");
                }
            }
            else if (premTime.TotalHours >= 1)
            {
                // TotalDays is below 1 here, so Hours holds the whole hours, from 1 to 23.
                time += premTime.Hours.ToString() + ':' + premTime.Minutes.ToString("00");
            }
            else
            {
                time += premTime.Minutes.ToString() + ':' + premTime.Seconds.ToString("00");
            }
        }
        else
        {
            if (premiumActive)
            {
                Refresh(false);
            }

            time = Localizator.s("not_active");
        }

        premiumStatusText.text = time;
    }

    private void Update()
    {
        // Unscaled time keeps the countdown running when timeScale is 0. Resetting the timer to
        // zero lets small leftovers drift rather than accumulate.
        refreshTimer += Time.unscaledDeltaTime;
        if (refreshTimer >= 1)
        {
            RefreshTime();
            refreshTimer = 0;
        }
    }

    private void CheckOnlineStatus(bool status)
    {
        onlineStatus.color = status ? onlineStatusColor : offlineStatusColor;
    }

    private void OnDestroy()
    {
        DataBasePing.OnCheck.RemoveListener(CheckOnlineStatus);
    }

    private void Awake()
    {
        // The current state is applied before subscribing, so the dot is coloured before the first
        // ping result arrives.
        CheckOnlineStatus(DataBasePing.IsOnline);
        DataBasePing.OnCheck.AddListener(CheckOnlineStatus);
    }
}
