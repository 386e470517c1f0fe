using UnityEngine;

/// <summary>
/// The row of star buttons on the feedback bar; each star calls FeedbackControl.onRatingSet.
/// </summary>
public class RatingBar : MonoBehaviour {
}
