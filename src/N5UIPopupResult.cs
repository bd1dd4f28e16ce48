/*
 * Result popup that shows the score and best score, with the new-record image shown when isNew is
 * true.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UIPopupResult : N5UIPopup
{
    public Text                         textScore;
    public Text                         textBestscore;
    public Image                        imageNewRecord;

    //========================================
    public void SetResult( bool isNew, long inScore, long inBestPrev )
    {
        imageNewRecord.gameObject.SetActive( isNew );
        // On a new record the best label shows this score: score 120 with previous best 100 shows
        // 120 for both.
        textBestscore.text = isNew ? inScore.ToString() : inBestPrev.ToString();
        textScore.text = inScore.ToString();
    }

    //========================================
    protected override void OnEnable()
    {
        // Calling base keeps the popup in the shared open-popup list.
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }
}
