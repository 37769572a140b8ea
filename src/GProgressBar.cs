/*
 * Shows a fill level on a bone animation, playing the full or empty clips at the ends and
 * scrubbing a progress clip in between.
 */
using UnityEngine;

using SmoothMoves;

//===================================
// GProgressBar
//-----------------------------------

public class GProgressBar : MonoBehaviour
{
    public BoneAnimation	progressBarAnimation;
	
    private void Awake()
    {
        progressBarAnimation	= GetComponent<BoneAnimation>();
	}

    void Start()
    {
        ResetToStart();
    }

    public float Progress
    {
        set
        {
            value = Mathf.Clamp01(value);

            if (value == 0f)
            {
                progressBarAnimation.Play("empty");
            }
            else if (value == 1f)
            {
                progressBarAnimation.Play("full");
            }
            else
            {
                progressBarAnimation.Play("progress");
                // The value picks the point in the clip; for example, 0.4 shows it 40% through.
                progressBarAnimation["progress"].normalizedTime = value;
            }
        }
    }
	
    public void ResetToStart()
    {
        progressBarAnimation.Stop();
        // Resets to the full clip.
        Progress = 1;
    }
}
