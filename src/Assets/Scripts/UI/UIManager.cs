/*
 * Drives the HUD and the pause toggle for the parent Player. Each frame it moves the crosshair to
 * the mouse and sizes the thrust, hull and shield fills from the player's values; Escape switches
 * between Pause and Resume, which set the Time.timeScale that the flight and weapon scripts check.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    [Header("Main Window")]
    [SerializeField] private Image mainWindow;
    [SerializeField] private Image thrustMeterBackground;
    [SerializeField] private Image thrustMeterFill;
    [SerializeField] private Image hullMeterBackground;
    [SerializeField] private Image hullMeterFill;
    [SerializeField] private Image shieldMeterBackground;
    [SerializeField] private Image shieldMeterFill;
    [SerializeField] private Image crosshair;

    [Header("Pause Window")]
    [SerializeField] private Image pauseWindow;

    private Player player;
    private bool isPaused;

    private void Awake()
    {
        player = GetComponentInParent<Player>();
        // Each scene load starts unpaused, with time running, the main window shown and the cursor
        // hidden.
        Resume();
    }

    private void Update()
    {
        if (player == null) return;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (isPaused) Resume(); else Pause();
        }
        crosshair.rectTransform.anchoredPosition = Input.mousePosition;
        RectTransform thrustMeterFillRT = thrustMeterFill.rectTransform;
        thrustMeterFillRT.sizeDelta = new Vector2(thrustMeterBackground.rectTransform.rect.width * player.Thrust, thrustMeterFillRT.sizeDelta.y);
        RectTransform hullMeterFillRT = hullMeterFill.rectTransform;
        // Fill width is the background width times the fraction; a 200-wide bar with 30 of 100
        // hull points gets a 60-wide fill.
        hullMeterFillRT.sizeDelta = new Vector2(hullMeterBackground.rectTransform.rect.width * (player.HullPoints / player.MaxHullPoints), hullMeterFillRT.sizeDelta.y);
        RectTransform shieldMeterFillRT = shieldMeterFill.rectTransform;
        shieldMeterFillRT.sizeDelta = new Vector2(shieldMeterBackground.rectTransform.rect.width * (player.ShieldPoints / player.MaxShieldPoints), shieldMeterFillRT.sizeDelta.y);
    }

    private void Pause()
    {
        isPaused = true;
        Time.timeScale = 0;
        mainWindow.gameObject.SetActive(false);
        pauseWindow.gameObject.SetActive(true);
        // Time scale 0 also freezes Time.time, so shield refill timers and weapon cooldowns stop
        // while paused.
        Cursor.visible = true;
    }

    private void Resume()
    {
        isPaused = false;
        Time.timeScale = 1;
        mainWindow.gameObject.SetActive(true);
        pauseWindow.gameObject.SetActive(false);
        Cursor.visible = false;
    }
}
