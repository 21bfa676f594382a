using UnityEngine;

public class Ball : MonoBehaviour
{
    public AvoidArea avoidArea;

    public void Start()
    {
    }
}
