/*
 * Animates a rating panel's anchored y. SHOW_RATING eases it to offsetRating, SHOW_FEEDBACK eases
 * it from offsetRating to offsetOptions once a rating is chosen, and HIDE deactivates it after a
 * delay. shouldShowRating gates the prompt on stored PlayerPrefs flags, a per-session shown flag,
 * the score and the launch count. onRatingSet fills the option toggles with good or bad labels,
 * and onToggle acts on the chosen option, logs it and hides the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A slide-up rating bar. Ratings of appStoreRatingThresh (4) or more offer app-store options, and
/// lower ratings offer feedback options.
/// </summary>
public class FeedbackControl : MonoBehaviour
{
    public enum State
    {
        HIDE = 0,
        SHOW_RATING,
        SHOW_FEEDBACK
    }

    private const string KEY_RATED = "rated";
    private const string KEY_NEVER_ASK = "na";

    public RatingBar ratingBar;
    public Text description;
    public Text helper;

    public String descGood;
    public String descBad;
    public String helperGood;
    public String HelperBad;

    public Text[] optionLabels;
    public Toggle[] options;

    public String[] optionTextGood;
    public String[] optionTextBad;

    public float offsetRating;
    public float offsetOptions;

    public AnimationCurve showRatingAnim;
    public AnimationCurve showFeedbackAnim;

    public int appStoreRatingThresh = 4;
    public int ratingInterval = 3;
    public int scoreThresh = 50;

    private State state;
    private bool isGood;

    private float changeTime;
    private RectTransform rectTransform;
    private int curRating;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case State.HIDE:

                // Each frame in HIDE queues another disable, so the first queued call runs 0.5 s
                // after hide.
                Invoke("disable", 0.5f);
                break;

            case State.SHOW_RATING:

                float pos = offsetRating * showRatingAnim.Evaluate(Time.time - changeTime);
                rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, pos);

                break;

            case State.SHOW_FEEDBACK:

                // With offsetRating 100, offsetOptions 250 and a curve value of 0.5, the panel
                // sits at 175.
                pos = offsetRating + (offsetOptions - offsetRating) * showFeedbackAnim.Evaluate(Time.time - changeTime);
                rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, pos);

                break;
        }
    }

    public void show()
    {
        // Disables queued while hidden would undo this show.
        CancelInvoke("disable");
        DataManager.instance.ratingBarShown = true;
        changeTime = Time.time;
        gameObject.SetActive(true);
        state = State.SHOW_RATING;
        Analytics.logReviewRequestShown();
    }

    public void showDelayed (float delay)
    {
        Invoke("show", delay);
    }

    public void hide()
    {
        state = State.HIDE;
    }

    public void disable()
    {
        // Parks the panel at y -20 before deactivating it.
        rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, -20);
        gameObject.SetActive(false);
    }

    public static void setUserHasRated()
    {
        PlayerPrefs.SetInt(KEY_RATED, 1);
    }

    public bool shouldShowRating(int score, bool isBest)
    {
        bool hasRated = PlayerPrefs.GetInt(KEY_RATED, 0) == 1;
        bool neverAgain = PlayerPrefs.GetInt(KEY_NEVER_ASK, 0) == 1;
        // All five conditions must hold. With ratingInterval 3, only launches 3, 6, 9 and so on
        // qualify, and with scoreThresh 50 the score must be at least 51.
        return !DataManager.instance.ratingBarShown &&
            !hasRated && 
            !neverAgain &&
            score > scoreThresh &&
            (DataManager.getLaunchCount() % ratingInterval) == 0;
    }

    public void onToggle(bool toggle)
    {
        if (toggle)
        {
            // recover which button was toggled
            int index = -1;
            // Takes the first option that is on; index stays -1 if none is.
            for (int i = 0; i < options.Length; ++i)
            {
                if (options[i].isOn)
                {
                    index = i;
                    break;
                }
            }

            if (isGood)
            {
                // After a good rating, option 0 opens the store and marks the user as rated,
                // option 2 sets never-ask, and other options change no flags.
                if (index == 0)
                { // index 0 is to go to the review page
                    gotoAppStore();
                    setUserHasRated();
                }
                else if (index == 2)
                { // index 2 is never again
                    PlayerPrefs.SetInt(KEY_NEVER_ASK, 1);
                }
            }
            else
            {
                // After a low rating, any choice marks the user as rated, so the prompt is not
                // offered again.
                setUserHasRated();
            }

            updateFeedback(index);

            // hide rating bar
            hide();
        }
    }

    public void onRatingSet(int rating)
    {
        curRating = rating;

        // changeTime is reset only on the first rating, so changing the rating swaps labels
        // without restarting the slide.
        if (state != State.SHOW_FEEDBACK)
        {
            changeTime = Time.time;
            state = State.SHOW_FEEDBACK;
        }

        String[] labels = null;
        if (rating >= appStoreRatingThresh)
        {
            labels = optionTextGood;
            description.text = descGood;
            helper.text = helperGood;
            isGood = true;
        }
        else
        {
            labels = optionTextBad;
            description.text = descBad;
            helper.text = HelperBad;
            isGood = false;
        }

        // Toggles beyond the label count are hidden; optionLabels must cover every toggle that
        // gets a label.
        for (int i = 0; i < options.Length; ++i)
        {
            if (i < labels.Length)
            {
                options[i].gameObject.SetActive(true);
                optionLabels[i].text = labels[i];
            }
            else
            {
                options[i].gameObject.SetActive(false);
            }
        }

        Analytics.logRatingSet(rating, rating >= appStoreRatingThresh);
    }

    private void gotoAppStore()
    {
        Native.rateGame();
    }

    private void updateFeedback(int option)
    {
        print("Option selected: " + option);
    }
}
