/*
 * Drives three canvases: in-game, game-over and level-passed. Each Enter method shows its canvas,
 * fills in the texts and stores a callback. The matching button handler hides the canvas, then
 * runs that callback once. While it is shown, the thunder button's icon pulses, and clicking it
 * fires the player's thunder. Near-miss labels are cloned from a template and animated upward by a
 * coroutine, then destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public GameObject inCanvas;     //UIIngame
    public GameObject outCanvas;    //UIOut
    public GameObject nextCanvas;   //UINext

    public Player player;

    //UIIngame widget
    public Text inGemCount;
    public Text inLevel;
    public Text inScore;

    public GameObject inThunder;
    private Transform inThunderIcon;

    public GameObject inNearMissTextObject;

    //UIOut widget
    public Text outScore;
    public Button outRestart;
    public Text outBestScore;


    //UINext widget
    public Text nextLevel;
    public Text nextBest;
    public Button nextNext;
    public Text nextScore;


    public static UIManager instance;

    public Action outButtonClick;
    public Action nextButtonClick;

    //menu text 1. score 2.best 3.restart or next

    void Awake()
    {
        // Whichever UIManager wakes last becomes the static instance.
        instance = this;
        // inThunder needs at least one child, because Update scales this cached icon.
        inThunderIcon = inThunder.transform.GetChild(0);
    }

    //out menu
    public void EnterOutCanvas(int score, int bestScore, Action action)
    {
        outCanvas.SetActive(true);
        outScore.text = score.ToString();
        outBestScore.text = "Best:" + bestScore.ToString();

        // Replaces any pending callback, which runs only on the next restart click.
        outButtonClick = action;
    }

    public void OnOutRestartbuttonClicked()
    {
        outCanvas.SetActive(false);
        if (outButtonClick != null)
        {
            outButtonClick();
            // Cleared after the call so repeated clicks do nothing until EnterOutCanvas sets a new
            // action.
            outButtonClick = null;
        }
    }

    //next menu
    public void EnterNextCanvas(int level, int score, int bestScore, Action action)
    {
        nextCanvas.SetActive(true);
        nextLevel.text = "Level " + level + " Pass";
        nextScore.text = score.ToString();
        nextBest.text = "Best:" + bestScore;

        nextButtonClick = action;
    }

    public void OnNextNextButtonClicked()
    {
        nextCanvas.SetActive(false);
        if (nextButtonClick != null)
        {
            nextButtonClick();
            // Cleared so the callback runs once per EnterNextCanvas.
            nextButtonClick = null;
        }
    }

    public void FloatThunder()
    {
        inThunder.SetActive(true);
    }

    private void Update()
    {
        //thunder icon scale
        if (inThunder.activeInHierarchy)
        {
            // The scale swings between 0.85 and 1.15, with a period of 2π/5, about 1.26 seconds.
            inThunderIcon.localScale = Vector3.one*(1+Mathf.Sin(Time.time*5)*0.15f);
        }
    }

    public void OnThunderButtonClicked()
    {
        player.FireThunder();
        // Stays hidden until FloatThunder shows it again.
        inThunder.SetActive(false);
    }

    public void FloatNearMissText(int score)
    {
        GameObject near = Instantiate(inNearMissTextObject, inCanvas.transform);
        // Activates the clone even if the template is inactive.
        near.SetActive(true);
        Text text = near.GetComponent<Text>();
        text.text = "Near Miss\n" + score;
    
        StartCoroutine(FloatUp(near.GetComponent<RectTransform>(), text));
    }

    IEnumerator FloatUp(RectTransform rect, Text text)
    {
        // Rises 5 units per frame for 40 frames, 200 units in total, fully opaque.
        for (int i = 0; i < 40; i++)
        {
            rect.anchoredPosition += Vector2.up * 5;
            yield return null;
        }

        for (int i = 0; i < 10; i++)
        {
            rect.anchoredPosition += Vector2.up * 2;
            Color color = text.color;
            // Alpha steps 1.0, 0.9 … 0.1, so the text is destroyed before it reaches zero.
            color.a = 1f - (float)i / 10;
            text.color = color;
            yield return null;
        }

        Destroy(rect.gameObject);
    }
}
