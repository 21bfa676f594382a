/*
 * Chains states so that ending one begins the next.
 */
using UnityEngine;

public class GameState : MonoBehaviour
{
    public GameState nextState = null;

    virtual public void Begin()
    {

    }

    virtual public void End()
    {
        if(nextState)
            nextState.Begin();       
    }
}
