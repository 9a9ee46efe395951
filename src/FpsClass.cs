/*
 * Measures frames per second and draws the figure on screen. Start sets a target of 45 frames per
 * second and starts the first interval. Update counts frames and recomputes the rate once each
 * updateInterval of real time has passed. OnGUI draws the latest value in large red text.
 */
using UnityEngine;
 
public class FpsClass : MonoBehaviour
{
    public float updateInterval = 0.5f;
    public int fpsTarget;
    private float lastInterval;
    private int frames = 0;
    private float fps;
    void Start ()
    {
        Application.targetFrameRate = 45;
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }
    void Update ()
    {
        ++frames;
        float timeNow = Time.realtimeSinceStartup;
        if(timeNow >= lastInterval + updateInterval)
        {
            // Frames are averaged over the real time actually elapsed. For example, 23 frames over
            // 0.5 s gives 46. Because realtimeSinceStartup ignores Time.timeScale, the figure
            // stays valid while the game is paused or slowed.
            fps = frames / (timeNow - lastInterval);
            frames = 0;
            lastInterval = timeNow;
        }
    }
      void OnGUI ()
       {
       GUIStyle myStyle = new GUIStyle();
       myStyle.normal.background = null;
       myStyle.normal.textColor = new Color(1, 0,  0);
       myStyle.fontSize = 40;
      GUI.Label(new Rect(200,50,100,30),fps.ToString(),myStyle);
       }
}
