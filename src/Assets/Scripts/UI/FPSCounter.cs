/*
 * FPS display that is kept across scene loads. It counts frames and, once more than updateInterval
 * real seconds have passed, divides them by the elapsed time; the text shows the last value with
 * two decimals and a color by threshold.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour 
{
    public Text FPSText;

    private double lastInterval;
    private int frames = 0;
    private float fps;
    public float updateInterval = 0.5f;
    private Color _color;

    // Use this for initialization
    void Start()
    {
        this.lastInterval = Time.realtimeSinceStartup;
        this.frames = 0;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        ++frames;

        float timeNow = Time.realtimeSinceStartup;

        if (timeNow > this.lastInterval + this.updateInterval)
        {
            // Example: 31 frames over 0.52 s gives about 59.6, shown green. From 35 to under 50 is
            // yellow and lower is red, including 0.00 before the first interval ends.
            this.fps = (float)(this.frames / (timeNow - this.lastInterval));

            this.frames = 0;
            this.lastInterval = timeNow;
        }

        #region Update UI

        if (this.fps >= 50)
        {
            _color = Color.green;
        }
        else if (this.fps >= 35)
        {
            _color = Color.yellow;
        }
        else
        {
            _color = Color.red;
        }

        FPSText.color = _color;
        FPSText.text = this.fps.ToString("f2");
        #endregion Update UI
    }
}
