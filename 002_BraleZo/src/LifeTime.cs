/*
 * Setting Time destroys this component and its game object after that many seconds.
 */
using UnityEngine;

public class LifeTime : MonoBehaviour
{
    public float Time
    {
        set
        {
            Invoke("KillMe", value);
        }
    }
    private void KillMe()
    {
        Destroy(this);
        Destroy(this.gameObject);
    }
}
