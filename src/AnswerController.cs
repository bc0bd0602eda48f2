/*
 * Keeps exactly one object from the answers array active: Start shows the first, and each
 * nextAnswer call hides it and shows the next one.
 */
using System;
using System.Linq;
using UnityEngine;

public class AnswerController : MonoBehaviour
{

    public GameObject[] answers;

    private int startIndex;

    // Use this for initialization
    void Start()
    {
        if (answers == null || answers.Length == 0)
        {
            return;
        }

        for (int i = 0; i < answers.Count(); i++)
        {
            answers[i].SetActive(false);
        }
        startIndex = 0;
        answers[startIndex].SetActive(true);
    }

    /// <summary>
    /// Returns false and changes nothing when there are fewer than two answers; otherwise it wraps
    /// around, so with three answers index 2 advances to 0.
    /// </summary>
    public bool nextAnswer()
    {
        if (answers == null || answers.Length == 0 || answers.Length == 1)
        {
            return false;
        }

        if (startIndex < answers.Length)
        {
            answers[startIndex].SetActive(false);
        }

        startIndex++;
        if (startIndex >= answers.Length)
        {
            startIndex = 0;
        }
        answers[startIndex].SetActive(true);
        return true;
    }
}
