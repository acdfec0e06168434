/*
 * Holds two players' score text fields for other code to update.
 */
using TMPro;
using UnityEngine;

public class ScoreUI : MonoBehaviour
{
    public TMP_Text p1_score;
    public TMP_Text p2_score;
}
