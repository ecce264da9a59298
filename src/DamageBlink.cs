using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blinks the Image on hit for a while, then leaves it visible.
/// </summary>
public class DamageBlink : MonoBehaviour
{
    public Image image;

    float blinkTime;
    float frequency;
    float elTime;

    void Update()
    {
        if (blinkTime <= 0f)
            return;

        blinkTime -= Time.deltaTime;
        elTime += Time.deltaTime;
        if (blinkTime <= 0f)
        {
            image.enabled = true;
            return;
        }

        // frequency is blinks per second: each blink is half hidden, half shown.
        image.enabled = ((int)(elTime * frequency * 2f)) % 2 == 1;
    }

    public void SetBlink(float duration, float freq)
    {
        blinkTime = duration;
        frequency = freq;
        elTime = 0f;
    }
}
