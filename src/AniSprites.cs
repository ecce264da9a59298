using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While enabled, cycles its Image through its sprites; disabled, it shows the first one again.
/// </summary>
public class AniSprites : MonoBehaviour
{
    public Image image;
    public Sprite[] sprites;
    public float fps = 6f;

    float elTime;

    void OnEnable()
    {
        elTime = 0f;
    }

    void OnDisable()
    {
        if (sprites != null && sprites.Length > 0)
            image.sprite = sprites[0];
    }

    void Update()
    {
        if (sprites == null || sprites.Length == 0)
            return;

        elTime += Time.deltaTime * fps;
        image.sprite = sprites[(int)elTime % sprites.Length];
    }
}
