using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The puzzle's pang effect (type 0 normal, 1 bomb); it goes back to the pool when its frames end.
/// </summary>
public class Effect : MonoBehaviour
{
    public Image image;

    const int FRAMES = 3;
    const float DURATION = 0.3f;

    int m_type;
    float elTime;

    void Update()
    {
        elTime += Time.deltaTime;
        if (elTime >= DURATION)
        {
            Global.Instance.PoolEffectClose(gameObject);
            return;
        }

        int frame = (int)(elTime / DURATION * FRAMES);
        image.sprite = Global.Instance.GetSprite("Imgs/puzzle/pang" + m_type + "_0" + (frame + 1));
    }

    public void Show(int type)
    {
        m_type = type;
        elTime = 0f;
        image.sprite = Global.Instance.GetSprite("Imgs/puzzle/pang" + m_type + "_01");
    }
}
