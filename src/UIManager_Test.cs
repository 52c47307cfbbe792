/*
 * Flashes three images by swapping each between its default and glow sprite on a timer, with
 * public start and stop methods per item for buttons. Each GlowItem carries its own coroutine
 * handle: StartGlow uses it to refuse a second routine, and StopGlow clears it before restoring
 * the default sprite. Start resets all three images and begins flashing both 7 items, while the
 * take item waits for StartTakeGlow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class UIManager_Test : MonoBehaviour
{
    [System.Serializable]
    public class GlowItem
    {
        public string name;
        public Image targetImage;
        public Sprite defaultSprite;
        public Sprite glowSprite;

        [HideInInspector] public Coroutine glowRoutine;
        [HideInInspector] public bool isGlowing;
    }

    [Header("Glow Items")]
    public GlowItem glow7Up;
    public GlowItem glow7Down;
    public GlowItem glowTake;

    [Header("Settings")]
    public float toggleInterval = 0.5f;

    void Start()
    {
        InitializeGlowItem(glow7Up);
        InitializeGlowItem(glow7Down);
        InitializeGlowItem(glowTake);
         Start7DownGlow();
        Start7UpGlow();

    }

    // ✅ Ensures UI starts in default state
    private void InitializeGlowItem(GlowItem item)
    {
        // An item with no default sprite keeps whatever sprite its image already had.
        if (item != null && item.targetImage != null && item.defaultSprite != null)
        {
            item.targetImage.sprite = item.defaultSprite;
        }
    }

    #region Button Callbacks - 7UP
    public void Start7UpGlow() => StartGlow(glow7Up);
    public void Stop7UpGlow() => StopGlow(glow7Up);
    #endregion

    #region Button Callbacks - 7DOWN
    public void Start7DownGlow() => StartGlow(glow7Down);
    public void Stop7DownGlow() => StopGlow(glow7Down);
    #endregion

    #region Button Callbacks - TAKE
    public void StartTakeGlow() => StartGlow(glowTake);
    public void StopTakeGlow() => StopGlow(glowTake);
    #endregion

    void StartGlow(GlowItem item)
    {
        // A non-null handle means the item is already flashing, so repeated presses do not stack
        // routines.
        if (item == null || item.targetImage == null || item.glowRoutine != null)
            return;

        item.glowRoutine = StartCoroutine(GlowRoutine(item));
        item.isGlowing = true;
    }

    void StopGlow(GlowItem item)
    {
        if (item == null || item.targetImage == null)
            return;

        if (item.glowRoutine != null)
        {
            StopCoroutine(item.glowRoutine);
            item.glowRoutine = null;
        }

        item.isGlowing = false;
        // If no default sprite is set, this clears the image's sprite.
        item.targetImage.sprite = item.defaultSprite; // Always reset to default
    }

    IEnumerator GlowRoutine(GlowItem item)
    {
        // isGlow starts false, so the first pass shows the glow sprite; with the 0.5 s default,
        // the image changes every half second and completes a full flash each second.
        bool isGlow = false;
        while (true)
        {
            if (item.targetImage != null)
            {
                item.targetImage.sprite = isGlow ? item.defaultSprite : item.glowSprite;
            }

            isGlow = !isGlow;
            // toggleInterval is read at each wait, so changing it affects a running flash from its
            // next toggle.
            yield return new WaitForSeconds(toggleInterval);
        }
    }
}
