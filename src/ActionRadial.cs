/*
 * Drains a radial Image fill from 1 to 0 over duration seconds once Begin is called, then hides
 * its own GameObject and invokes the optional callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ActionRadial : MonoBehaviour
{
    float time = 0f;
    float rate = 1f;
    public float duration = 1f;
    private bool fire = false;

    public Image image;

    private System.Action callback;
    

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (fire)
        {
            time += Time.deltaTime;
            // Example: with duration 2 and time 0.5 the fill is 0.75, and a fill of 0 or less ends
            // the run.
            rate = 1f - (time / duration);
            image.fillAmount = rate;
            
            if(rate <= 0)
            {
                fire = false;
                gameObject.SetActive(false);
                if(callback != null)
                {
                    callback();
                }
            }
        }
    }

    public void Begin(System.Action cb = null)
    {
        fire = true;
        time = 0f;
        rate = 1f;
        image.fillAmount = rate;

        callback = cb;
    }
}
