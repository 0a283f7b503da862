using UnityEngine;

/// <summary>
/// Stops the Animation component at start so it does not auto-play.
/// </summary>
public class GachaMachieneTest : MonoBehaviour
{
  private void Start()
  {
    var anim = GetComponent<Animation>();
    anim.playAutomatically = false;
    anim.Stop();
  }

  // Update is called once per frame
  void Update()
  {

  }
}
