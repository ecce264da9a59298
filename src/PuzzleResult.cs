using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The puzzle's result: best score, score and the exps won; a tap closes it.
/// </summary>
public class PuzzleResult : MonoBehaviour
{
    [SerializeField]
    private Text txtBest;
    [SerializeField]
    private Text txtScore;
    [SerializeField]
    private Text txtExp;

    DelegateParam0 closeCB;

    public void Show(DelegateParam0 close, int best, int score, int exp)
    {
        closeCB = close;
        txtBest.text = best.ToString();
        txtScore.text = score.ToString();
        txtExp.text = "+ " + exp;
        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        gameObject.SetActive(false);
        if (closeCB != null)
        {
            DelegateParam0 cb = closeCB;
            closeCB = null;
            cb();
        }
    }
}
