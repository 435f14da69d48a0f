/*
 * Holds static values that scripts share through the class itself rather than through an instance.
 * Awake fills masterSentence with empty strings, while word starts with null entries and
 * voiceConnection starts all false.
 */
using UnityEngine;

public class Parameter : MonoBehaviour
{
    public static float recordInterval = 10;
    public static float sendInterval = 10;
    public static float positionScale = 10;
    public static float edgeWidth = 5;
    public static string[] word = new string[6];
    public static string[] masterSentence = new string[10];
    public static Vector3[] masterPosition = new Vector3[10];

    public static bool[,] voiceConnection = new bool[10, 10];

    private void Awake()
    {
        for(int masterSentenceID = 0; masterSentenceID < masterSentence.Length; masterSentenceID++)
        {
            masterSentence[masterSentenceID] = "";
        }
    }
}
